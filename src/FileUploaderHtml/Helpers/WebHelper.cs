/*
 * Finds a control by ID with a depth-first search of a control tree.
 */
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace FileUploaderHtml.Helpers
{
    internal static class WebHelper
    {
        internal static Control FindControlRecursive(Control root, string id)
        {
            // The root is checked before its children, so the first match in pre-order wins;
            // returns null if no control in the subtree has the ID.
            if (root.ID == id)
            {
                return root;
            }
            Control rc = null;

            foreach (Control c in root.Controls)
            {
                rc = FindControlRecursive(c, id);
                if (rc != null)
                {
                    return rc;
                }
            }
            return null;
        }
    }
}
