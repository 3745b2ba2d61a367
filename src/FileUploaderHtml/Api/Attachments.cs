/*
 * Stores the raw body of a POST request as an attachment on a SharePoint list item. The query
 * string carries the list id, item id, overwrite flag and attachment name. The name is URL-decoded
 * and has the list's configured forbidden symbols removed. If overwrite is set, any existing
 * attachment of that name is deleted before the file is added. Any exception, including the
 * NotImplementedException for other HTTP methods or commands, reaches BaseHttpHandler, which
 * returns it as a JSON fault with status 500.
 */
using System;
using System.Linq;
using FileUploaderHtml.Configuration;
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;
using System.Web;
using System.Text.RegularExpressions;

namespace FileUploaderHtml.Api
{
    public class Attachments : BaseHttpHandler
    {
        protected override void ProcessRequestInternal(HttpContext context)
        {
            if (context.Request.HttpMethod == "POST") ProcessPost(context); else throw new NotImplementedException(context.Request.HttpMethod);
        }

        private void ProcessPost(HttpContext context)
        {
            //c = command
            string command = string.IsNullOrEmpty(context.Request.QueryString["c"]) ? null : context.Request.QueryString["c"].ToLower();

            if (command == "upload") ProcessUploadAttachment(context); else throw new NotImplementedException(command);
        }

        private void ProcessUploadAttachment(HttpContext context)
        {
            string listId = context.Request.QueryString["listID"];
            string itemId = context.Request.QueryString["itemID"];
            string overwriteStr = context.Request.QueryString["overwrite"];

            string url = context.Request.QueryString["name"];
            string libURL = context.Request.QueryString["l"];

            Validation.ArgumentNotNullOrEmpty(listId, "ListID");
            Validation.ArgumentNotNullOrEmpty(itemId, "itemID");
            Validation.ArgumentNotNullOrEmpty(overwriteStr, "overwrite");
            Validation.ArgumentNotNullOrEmpty(url, "name");

            // int.Parse, bool.Parse and the Guid constructor below throw FormatException on
            // malformed values. For example, overwrite=yes fails because bool.Parse accepts only
            // "true" or "false" in any letter case.
            int intItemId = int.Parse(itemId);
            bool overwrite = bool.Parse(overwriteStr);
            // For example, name=a%20b.txt becomes "a b.txt".
            string strFileUrl = HttpUtility.UrlDecode(url);

            // The whole request body is read as the file content.
            var fileData = context.Request.BinaryRead(context.Request.TotalBytes);
            var item = SPContext.Current.Web.Lists[new Guid(listId)].GetItemById(intItemId);
            var mapper = new Configuration.ConfigMapper(listId, SPContext.Current.Web.Site, SPContext.Current.Web.ID.ToString());

            ConfigItem config = mapper.GetListConfig();
            // Symbols are stripped before the delete, so the name that is deleted matches the name
            // that is added.
            strFileUrl = strFileUrl.RemoveForbiddenSymbols(config.ForbiddenSymbols);

            if (overwrite)
            {
                try
                {
                    // Any exception from the delete is swallowed, so the add below still runs.
                    item.Attachments.DeleteNow(strFileUrl);
                }
                catch (Exception) { }
            }

            item.Attachments.AddNow(strFileUrl, fileData);
        }
    }
}
