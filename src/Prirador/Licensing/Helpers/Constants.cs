/*
 * Holds the internal string names the licensing helpers share: a farm-level key, the XML element
 * names for product, type and assembly, the enterprise license property names and class name, and
 * the IV and key strings.
 */
namespace Prirador.Licensing.Helpers
{
    /// <summary>
    /// Licensing constants.
    /// </summary>
    public static class Constants
    {
        internal const string FarmKey = "VIRTOSOFTWARE_LICENSED_PRODUCTS";
        internal const string ProductXml = "Product";
        internal const string TypeXml = "Type";
        internal const string AssemblyXml = "Assembly";
        internal const string RgbIV = "IV_PLACEHOLDER__";
        internal const string EncryptedKey = "KEY_PLACEHOLDER_________________";
        internal const string EnterprisePropertyName = "PriradorSoftwareEnterpriseLicense";
        internal const string EnterpriseUnlockTimePropertyName = "PriradorSoftwareEnterpriseLicenseUnlockTime";
        internal const string EnterpriseClassName = "ELicense";
    }
}
