using System;
using System.Linq;
using FileUploaderHtml.Configuration;
using Microsoft.SharePoint;

namespace FileUploaderHtml.Tests
{
    /// <summary>Static code the tests run inside the site's domain; arguments are joined by '|'.</summary>
    public static class InSite
    {
        private static SPWeb Web { get { return new SPSite(new Guid(SiteFixture.SiteId)).RootWeb; } }

        /// <summary>listId|config XML: stores the list's config for the web.</summary>
        public static string SaveConfig(string argument)
        {
            var parts = argument.Split(new[] { '|' }, 2);
            new ConfigMapper(parts[0], Web.Site, Web.ID.ToString()).SetConfig(parts[1]);
            return string.Empty;
        }

        /// <summary>File URL: "item id;checked out by;content", or "missing".</summary>
        public static string DescribeFile(string url)
        {
            if (!Web.GetFolder(url.Substring(0, url.LastIndexOf('/'))).Files.Any(f => url.EndsWith("/" + f.Name))) return "missing";
            var file = Web.GetFile(url);
            return file.Item.ID + ";" + (file.CheckedOutByUser == null ? "" : file.CheckedOutByUser.Name) + ";" + System.Text.Encoding.UTF8.GetString(file.OpenBinary());
        }

        /// <summary>listId|itemId|field: the item's value as text.</summary>
        public static string ItemValue(string argument)
        {
            var parts = argument.Split('|');
            return Convert.ToString(Web.Lists[new Guid(parts[0])].GetItemById(int.Parse(parts[1]))[parts[2]], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>listId|itemId: the item's attachment names joined by ','.</summary>
        public static string Attachments(string argument)
        {
            var parts = argument.Split('|');
            return string.Join(",", Web.Lists[new Guid(parts[0])].GetItemById(int.Parse(parts[1])).Attachments);
        }

        /// <summary>URL: checks the file out to the current user.</summary>
        public static string CheckOut(string url)
        {
            Web.GetFile(url).CheckOut();
            return string.Empty;
        }
    }
}

namespace FileUploaderHtml.Tests
{
    public static class InSiteLicence
    {
        /// <summary>Checks the licence twice into one placeholder: "result;controls;notice".</summary>
        public static string CheckTwice(string argument)
        {
            var page = new System.Web.UI.Page { AppRelativeVirtualPath = "~/default.aspx" };
            var placeHolder = new System.Web.UI.WebControls.PlaceHolder();
            page.Controls.Add(placeHolder);
            new VLicense().CheckLicense(placeHolder);
            var result = new VLicense().CheckLicense(placeHolder);
            var notice = (System.Web.UI.HtmlControls.HtmlGenericControl)placeHolder.FindControl("divLicense");
            return result + ";" + placeHolder.Controls.Count + ";" + notice.InnerHtml;
        }
    }
}
