using System.Web;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace FileUploaderHtml.Helpers
{
    internal static class WebHelper
    {
        internal static Control FindControlRecursive(Control Root, string Id)
        {
            if (Root.ID == Id)
            {
                return Root;
            }
            Control rc = null;

            foreach (Control c in Root.Controls)
            {
                rc = FindControlRecursive(c, Id);
                if (rc != null)
                {
                    return rc;
                }
            }
            return null;
        }
    }
}
