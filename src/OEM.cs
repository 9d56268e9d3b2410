/*
 * Keeps branding values in one place as constants and static readonly fields: title, product,
 * company names, default culture, icon file and update flag.
 */
namespace PelroLia
{
    public class OEM
    {
        internal const string Title = "PelroLia";
        internal const string Product = "PelroLia";
        /// <summary>
        /// Company names come in Russian and English pairs, short and full.
        /// </summary>
        internal const string CompanyNameRu = "Allatro";
        internal const string CompanyNameEn = "Bramenia";
        internal const string CompanyNameFullRu = "ООО Инженерный центр \"Allatro\"";
        internal const string CompanyNameFullEn = "Bramenia";
        internal static readonly string DefaultCulture = null;
        internal static readonly string Icon = "BriroNix.ico";
        internal static readonly bool IsUpdateAvailable = true;
    }
}
