namespace Prirador.Licensing.Helpers
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using Microsoft.SharePoint.Administration;

    /// <summary>
    /// Identifies a farm server by a hash of its id and name.
    /// </summary>
    internal class MachineProfile
    {
        private readonly SPServer _server;

        internal MachineProfile(SPServer server)
        {
            _server = server;
        }

        internal string Hash
        {
            get
            {
                using (var sha = SHA256.Create())
                {
                    var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(_server.Id.ToString("N") + _server.Name.ToUpperInvariant()));
                    return BitConverter.ToString(bytes, 0, 16).Replace("-", string.Empty);
                }
            }
        }
    }
}
