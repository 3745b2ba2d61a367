/*
 * Reopens a site by its ID inside an elevated-privileges delegate, so the returned SPSite runs as
 * the system account.
 */
using Microsoft.SharePoint;

namespace FileUploaderHtml.Configuration
{
    internal static class Extensions
    {
        internal static SPSite OpenUnderSystemAccount(this SPSite site)
        {
            var retval = site;
            SPSecurity.RunWithElevatedPrivileges(
                delegate { retval = new SPSite(site.ID); });
            return retval;
        }
    }
}
