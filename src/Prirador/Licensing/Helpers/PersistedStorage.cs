namespace Prirador.Licensing.Helpers
{
    using Microsoft.SharePoint.Administration;

    /// <summary>
    /// Licence data kept in a server's property bag.
    /// </summary>
    internal static class PersistedStorage
    {
        internal static bool IsPropertyExist(SPServer server, string key)
        {
            return server.Properties.ContainsKey(key);
        }

        internal static void RemoveProperty(SPServer server, string key)
        {
            if (IsPropertyExist(server, key))
            {
                server.Properties.Remove(key);
                server.Update();
            }
        }
    }
}
