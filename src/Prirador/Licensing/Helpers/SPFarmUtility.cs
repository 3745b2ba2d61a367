namespace Prirador.Licensing.Helpers
{
    using Microsoft.SharePoint.Administration;

    /// <summary>
    /// String values in the farm property bag.
    /// </summary>
    internal static class SPFarmUtility
    {
        internal static string GetSPFarmProperty(string key)
        {
            var farm = SPFarm.Local;
            return farm.Properties.ContainsKey(key) ? farm.Properties[key] as string : null;
        }

        internal static void AddSPFarmProperty(string key, string value)
        {
            var farm = SPFarm.Local;
            farm.Properties[key] = value;
            farm.Update();
        }
    }
}
