/*
 * Serves a layouts page that shows the file uploader only when the license check passes; otherwise
 * it hides the uploader and leaves only the license notice written into phLicense. On load it
 * picks the configuration that applies to the list named in the query string, using the current
 * site and web. It then sets the list and folder on that configuration before handing it to the
 * uploader control.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using FileUploaderHtml.Configuration;
using FileUploaderHtml.ControlTemplates;

namespace FileUploaderHtml.Pages
{
    /// <summary>
    /// File Uploader page Codebehind.
    /// </summary>
    public class FileUploaderPage : Microsoft.SharePoint.WebControls.LayoutsPageBase
    {
        protected PlaceHolder phFileUploader;
        protected PlaceHolder phLicense;
        protected FileUploaderControl fileUploader;

        /// <summary>
        /// Gets List ID from url.
        /// </summary>
        private string ListID
        {
            get { return Request.QueryString["List"]; }
        }

        /// <summary>
        /// Gets Folder Path from url.
        /// </summary>
        private string FolderPath
        {
            // RootFolder is read from the query of the Source URL, so a Source whose query holds
            // RootFolder=/Lib/A gives /Lib/A. Without Source the result is empty, and a Source
            // without RootFolder gives null.
            get
            {
                var result = string.Empty;
                if (!string.IsNullOrEmpty(Request.QueryString["Source"]))
                {
                    var sourceUrl = new Uri(Request.QueryString["Source"]);
                    result = HttpUtility.ParseQueryString(sourceUrl.Query)["RootFolder"];
                }
                return result;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:Page_Load" /> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if ((new FileUploaderHtml.VLicense()).CheckLicense(phLicense))
            {
                this.MakeControl();
            }
            else
            {
                phFileUploader.Visible = false;
            }
        }
        private void MakeControl()
        {
            var mapper = new ConfigMapper(ListID, SPContext.Current.Site, SPContext.Current.Web.ID.ToString());
            var config = mapper.GetRelevantConfig();
            // These two values are set after the mapper has chosen the configuration, so they
            // replace whatever the stored configuration held.
            config.ListId = ListID;
            config.FolderPath = FolderPath;
            fileUploader.GeneralConfig = config;
            // The empty GUID with dashes turned into underscores gives
            // 00000000_0000_0000_0000_000000000000, the same ID on every request.
            fileUploader.ControlId = Guid.Empty.ToString().Replace("-", "_");
        }
    }
}
