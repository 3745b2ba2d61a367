namespace Prirador.Licensing.Helpers
{
    using Microsoft.SharePoint.Administration;

    internal static class LicenseHelper
    {
        /// <summary>
        /// The property name under which this server keeps its licence.
        /// </summary>
        internal static string GenerateSPServerKey()
        {
            return "PriradorSoftwareLicense_" + new MachineProfile(SPServer.Local).Hash;
        }

        /// <summary>
        /// An enterprise licence is recorded in the farm property bag.
        /// </summary>
        internal static bool IsEnterprise()
        {
            return SPFarm.Local.Properties.ContainsKey(Constants.EnterprisePropertyName);
        }
    }
}
