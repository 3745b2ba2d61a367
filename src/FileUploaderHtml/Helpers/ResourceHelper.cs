/*
 * Resolves the UI language for resource lookups and fetches localized strings from the feature's
 * resource file in that language. It prefers the current SharePoint web's language and falls back
 * to the thread culture when there is no SharePoint context.
 */
using Microsoft.SharePoint;
using System.Globalization;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;

namespace FileUploaderHtml.Helpers
{
    internal class ResourceHelper
    {
        public static uint CurrentUICulture()
        {
            return SPContext.Current != null
                ? SPContext.Current.Web.Language
                : (uint)CultureInfo.CurrentCulture.LCID;
        }

        /// <summary>
        /// The culture of the current web's language.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return new CultureInfo((int)CurrentUICulture()); }
        }

        internal static string GetLocalizedString(string resString)
        {
            var culture = CurrentUICulture();
            // The key becomes a $Resources expression, so "Title" is looked up as entry Title of
            // the resource file, using the LCID chosen above.
            return SPUtility.GetLocalizedString(string.Format("$Resources:Prirador.FileUploaderHtml,{0}", resString),
                                                                                    "Prirador.FileUploaderHtml", culture);
        }
    }
}
