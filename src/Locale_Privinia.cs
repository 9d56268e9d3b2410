/*
 * Replaces a subset of the device display names in LocaleBase.Locale.Devices with an alternative
 * naming set. Only the fields assigned here change. Every other Devices field, and every other
 * section, keeps whatever text was set before Apply ran, so the final mix depends on which Apply
 * ran earlier.
 */
namespace PelroLia
{
    internal static class Locale_Privinia
    {
        public static void Apply()
        {

            // Several fields receive identical text here: Enip2Group, Enip2M and Enip2V1 share one
            // label, as do Enks2BKV with Enks2Group, Esm with EsmGroup, and EnkmGroup with
            // Enks3Group. The displayed name alone therefore does not tell these entries apart.
            LocaleBase.Locale.Devices.Enip2Group = "MU-2";
            LocaleBase.Locale.Devices.Enip2M = "MU-2";
            LocaleBase.Locale.Devices.Enip2M2Eth = "MU-2 2-Ethernet";
            LocaleBase.Locale.Devices.Enip2MKP = "MU-2-BC";
            LocaleBase.Locale.Devices.Enip2MSFP = "MU-2 SFP";
            LocaleBase.Locale.Devices.Enip2V1 = "MU-2";
            LocaleBase.Locale.Devices.Enkm3 = "GTW-3.5";
            LocaleBase.Locale.Devices.Enkm3_HW6 = "GTW-3.6";
            LocaleBase.Locale.Devices.EnkmGroup = "GTW";
            LocaleBase.Locale.Devices.Enks2BKV = "TS";
            LocaleBase.Locale.Devices.Enks2Group = "TS";
            LocaleBase.Locale.Devices.Enks3Group = "GTW";
            LocaleBase.Locale.Devices.Enks3M = "GTW-3 (V2)";
            LocaleBase.Locale.Devices.Enks3MGT = "GTW-3 GT";
            // Enks3MV4_3 is not assigned here, unlike in Locale_en.ApplyDevices, so it keeps its
            // earlier value.
            LocaleBase.Locale.Devices.Enks3MV4_2 = "GTW-3 (V3)";
            LocaleBase.Locale.Devices.Enks3MV5 = "GTW-3 (V5)";
            LocaleBase.Locale.Devices.Enmi3 = "HMI-3";
            LocaleBase.Locale.Devices.Enmi4 = "HMI-4";
            LocaleBase.Locale.Devices.Enmi5 = "HMI-5";
            LocaleBase.Locale.Devices.Enmi7 = "HMI-7";
            LocaleBase.Locale.Devices.EnmiGroup = "HMI";
            LocaleBase.Locale.Devices.Enmv1_24 = "DIO-1";
            LocaleBase.Locale.Devices.Enmv1_4_3R = "DIO-1-(0/4/6)/3R";
            LocaleBase.Locale.Devices.Enmv1W = "DIO-1W";
            LocaleBase.Locale.Devices.Enmv3 = "DIO-3";
            LocaleBase.Locale.Devices.EnmvGroup = "DIO";
            LocaleBase.Locale.Devices.Esm = "SM";
            LocaleBase.Locale.Devices.EsmGroup = "SM";
        }
    }
}
