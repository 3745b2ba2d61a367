/*
 * Writes managed metadata values to a list item; only POST with "c=updatefield" is accepted, and
 * any other method or action throws NotImplementedException. The JSON body supplies the list ID,
 * the item ID and the values, and each value goes through TaxonomyUtils.SetTaxonomyFieldValue. The
 * item is then saved without touching Modified or the version, and a checked-out document is
 * checked in as a major version. This runs once, with no retry.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using Microsoft.SharePoint;
using FileUploaderHtml.Model;
using FileUploaderHtml.Helpers;

namespace FileUploaderHtml.Api
{
    public class Taxonomy : BaseHttpHandler
    {
        protected override void ProcessRequestInternal(HttpContext context)
        {
            if (context.Request.HttpMethod == "POST")
            {
                ProcessPost(context);
            }
            else
            {
                throw new NotImplementedException(context.Request.HttpMethod);
            }
        }

        private void ProcessPost(HttpContext context)
        {
            var action = string.IsNullOrEmpty(context.Request.QueryString["c"])
                ? null
                : context.Request.QueryString["c"].ToLower();

            if (action == "updatefield")
                ProcessUpdateField(context);
            else
                throw new NotImplementedException(action);
        }

        private void ProcessUpdateField(HttpContext context)
        {
            Stream stream = context.Request.InputStream;
            Encoding encoding = context.Request.ContentEncoding;
            string requestBody = string.Empty;
            using (StreamReader reader = new StreamReader(stream, encoding))
            {
                requestBody = reader.ReadToEnd();
            }

            var data = MetadataUpdateFieldRequest.FromJson(requestBody);
            // ListID must be a Guid string; otherwise the Guid constructor throws before any field
            // is changed.
            var listItem = SPContext.Current.Web.Lists[new Guid(data.ListID)].GetItemById(data.ItemID);

            foreach (MetadataFieldValue field in data.Values)
            {
                TaxonomyUtils.SetTaxonomyFieldValue(listItem, field);
            }

            // Values are only saved here, after every field has been set.
            listItem.SystemUpdate(false);
            var file = listItem.File;
            if (file != null && file.CheckedOutByUser != null)
            {
                file.CheckIn("Prirador.Uploader", SPCheckinType.MajorCheckIn);
                file.Update();
            }
        }
    }
}
