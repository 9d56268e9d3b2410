/*
 * Holds display text for device families (the Group fields) and individual device models as
 * public, writable string fields, so a caller can replace any value before it is shown. GetGroups
 * gathers ten of the group strings into a list in a fixed order; the rest of the class is plain
 * data.
 */
using System.Collections.Generic;


namespace PelroLia
{
	public class DevicesLocale
	{

		public string EnbcGroup = "ES GEAR";
		public string Enip2Group = "ЭНИП-2";
		public string Enip2PMUGroup = "ЭНИП-2 (PMU)";
		public string EnkmGroup = "ЭНКМ-3";
		public string Enks2Group = "ЭНКС-2";
		public string Enks3Group = "ЭНКС-3м";
		public string ENLZGroup = "ЭНЛЗ";
		public string EnmiGroup = "ЭНМИ";
		public string EnmuGroup = "ENMU";
		public string EnmvGroup = "ЭНМВ";
		public string EsmcGroup = "ESMC";
		public string EsmGroup = "ESM";
		public string OtherGroup = "Другая";

		/// <summary>
		/// Builds a new list on every call from the fields' current values. Edits made to those
		/// fields beforehand show up in the result, and changes to the returned list affect nothing
		/// shared. EnbcGroup, EsmcGroup and OtherGroup are not included.
		/// </summary>
		public List<string> GetGroups()
		{
			return new List<string>()
			{
				Enip2Group,
				EnmvGroup,
				EsmGroup,
				EnmiGroup,
				Enks2Group,
				Enks3Group,
				EnkmGroup,
				EnmuGroup,
				Enip2PMUGroup,
				ENLZGroup,
			};
		}

		/// <summary>
		/// Several model strings repeat a group string or each other. Enip2M, Enip2V1 and
		/// Enip2Group all hold the same text, and Enks2BKV, ENLZ and Esm match their groups, so the
		/// displayed text alone cannot tell these entries apart.
		/// </summary>
		public string Enbc = "ENBC";
		public string EnbcCB = "ENBC-CB";
		public string EnbcCS = "ENBC-CS";
		public string Enip2M = "ЭНИП-2";
		public string Enip2M2Eth = "ЭНИП-2 (E4x2)";
		public string Enip2MKP = "ЭНИП-2 Компакт";
		public string Enip2MSFP = "ЭНИП-2 (SFP)";
		public string EnipPanel = "ЭНИП-2 Панель";
		public string Enip2V1 = "ЭНИП-2";
		public string Enkm3 = "ЭНКМ-3 (hw 5)";
		public string Enkm3_HW6 = "ЭНКМ-3 (hw 6)";
		public string Enks2BKV = "ЭНКС-2";
		public string Enks3M = "ЭНКС-3м (hw 3.2)";
		public string Enks3MGT = "ЭНКС-3м Модуль G (GT)";
		public string Enks3MV4_2 = "ЭНКС-3м (hw 4.2)";
		public string Enks3MV4_3 = "ЭНКС-3м (hw 4.3)";
		public string Enks3MV4_4 = "ЭНКС-3м (hw 4.4)";
		public string Enks3MV5 = "ЭНКС-3м (hw 5)";
		public string ENLZ = "ЭНЛЗ";
		public string Enmi3 = "ЭНМИ-3";
		public string Enmi4 = "ЭНМИ-4";
		public string Enmi4MEX2 = "ЭНМИ-4м(е)-...-2";
		public string Enmi4MEX4 = "ЭНМИ-4м(е)-...-4";
		public string Enmi5 = "ЭНМИ-5";
		public string Enmi7 = "ЭНМИ-7";
		public string Enmi8 = "ЭНМИ-8";
		public string EnmuA = "ENMU (A)";
		public string EnmuD = "ENMU (D)";
		public string Enmv1_24 = "ЭНМВ-1";
		public string Enmv1_4_3R = "ЭНМВ-1-0(4,6)/3R (без USB)";
		public string Enmv1W = "ЭНМВ-1W";
		public string Enmv3 = "ЭНМВ-3";
		public string EnmvMas = "MAS";
		public string Esm = "ESM";
		public string Esmc = "ESMC";
		public string FDD = "FDD";
		public string ISL = "ISL";
		public string Pmu30A = "ЭНИП-2 PMU-3.0 (A)";
		/// <summary>
		/// Pmu31A and Pmu31D hold only the words for analog and digital, without any device name.
		/// </summary>
		public string Pmu31A = "Аналоговый";
		public string Pmu31D = "Цифровой";
		public string ECIT = "ECIT";
		public string ITS = "ITS";
		public string ESX231 = "ESX231";
		public string AT = "AT";
	}
}
