/*
 * Stores a list of user logins in a single SPFarm property and checks the current SharePoint user
 * against it. GrantAccess replaces the whole list, joining the logins with "!"; GetPowerUsers
 * splits the stored value back into a list. HasAccess redirects to AccessDenied.aspx when the list
 * is non-empty and no entry matches the current login. A missing or empty list lets every user
 * through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;

namespace FileUploaderHtml.Configuration
{
    class PermissionsManager
    {
        /// <summary>
        /// Farm property key shared by the write and read paths; changing it orphans any list
        /// already stored under the old key.
        /// </summary>
        private const string UploaderUsersPropertyName = @"PriradorHTML5BulkUpload.Users";
        /// <summary>
        /// A login that itself contains "!" comes back from GetPowerUsers as two separate entries.
        /// </summary>
        private const string separator = "!";

        internal PermissionsManager()
        {
        }

        internal void GrantAccess(IEnumerable<string> logins)
        {
            SPFarm farm = SPFarm.Local;

            string val = string.Empty;
            // A null or empty input stores an empty string, which GetPowerUsers reads as no users,
            // so HasAccess stops restricting anyone.
            if (logins == null || logins.Count() == 0)
            {
                val = string.Empty;
            }
            else
            {
                // For example, {"a","b"} is stored as "a!b".
                val = string.Join(separator, logins);
            }

            if (farm.Properties.ContainsKey(UploaderUsersPropertyName))
                farm.Properties[UploaderUsersPropertyName] = val;
            else
                farm.Properties.Add(UploaderUsersPropertyName, val);

            // Persists the property change; without this call it stays only in this SPFarm object.
            farm.Update();
        }

        internal IEnumerable<string> GetPowerUsers()
        {
            List<string> users = new List<string>();

            var farm = SPFarm.Local;
            if (farm.Properties.ContainsKey(UploaderUsersPropertyName))
            {
                var propertiesStrData = farm.Properties[UploaderUsersPropertyName] != null ? farm.Properties[UploaderUsersPropertyName].ToString() : string.Empty;
                if (!string.IsNullOrEmpty(propertiesStrData))
                {
                    // Empty entries are kept, so "a!!b" yields "a", "" and "b"; LoginsMatch
                    // rejects the empty one.
                    users.AddRange(propertiesStrData.Split(separator.ToCharArray()));
                }
            }

            return users;
        }

        internal void HasAccess()
        {
            var currentUser = SPContext.Current.Web.CurrentUser;
            var allowedUsers = this.GetPowerUsers();
            
            // An empty list means no restriction, so the method returns without redirecting.
            if (allowedUsers.Count() > 0)
            {
                bool match = false;

                foreach (string allowedUser in allowedUsers)
                {
                    // Only the stored entry is trimmed; the current user's login is compared as
                    // SharePoint returns it.
                    string allowedUserLogin = allowedUser.Trim();
                    string currentUserLogin = currentUser.LoginName;

                    if (LoginsMatch(allowedUserLogin, currentUserLogin))
                    {
                        match = true;
                        break;
                    }
                }

                if (!match)
                {
                    SPUtility.Redirect(
                        SPContext.Current.Web.Url + @"/_layouts/AccessDenied.aspx",
                        SPRedirectFlags.Default,
                        HttpContext.Current
                    );
                }
            }
        }

        private static bool LoginsMatch(string first, string second)
        {
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
                return false;

            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase)
                || first.EndsWith("|" + second, StringComparison.OrdinalIgnoreCase)
                || second.EndsWith("|" + first, StringComparison.OrdinalIgnoreCase);
        }
    }
}
