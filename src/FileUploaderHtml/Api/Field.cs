/*
 * Serves JSON about list fields and writes field values to list items, choosing the operation from
 * the HTTP method and the lowercased "c" query parameter. Every operation finds its list in the
 * current web by the "listID" query value, which must be non-empty and parse as a Guid. GET
 * actions build a result string that is written only after the action succeeds. POST "updatefield"
 * parses the request body into field values and saves them to one item with retries. An optional
 * "QueryStringPrefix" value makes the field actions read parameters named with that prefix plus
 * "_".
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using FileUploaderHtml.DataProviders;
using FileUploaderHtml.Helpers;
using FileUploaderHtml.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;

namespace FileUploaderHtml.Api
{
    public class Field : BaseHttpHandler
    {
        protected override void ProcessRequestInternal(HttpContext context)
        {
            switch (context.Request.HttpMethod)
            {
                case "POST":
                    ProcessPost(context);
                    break;
                case "GET":
                    ProcessGet(context);
                    break;
                default:
                    throw new NotImplementedException(context.Request.HttpMethod);
            }
        }

        private void ProcessPost(HttpContext context)
        {
            // A missing "c" gives null, which falls to the NotImplementedException branch.
            var c = context.Request.QueryString["c"]?.ToLower();

            if (c == "updatefield")
                ProcessUpdateField(context);
            else
                throw new NotImplementedException(c);
        }

        private void ProcessGet(HttpContext context)
        {
            var c = context.Request.QueryString["c"]?.ToLower();

            // An unknown action throws before anything is written, so no partial JSON reaches the
            // client.
            string json = string.Empty;
            switch (c)
            {
                case "geteditablefields":
                    json = GetEditableFields(context);
                    break;
                case "getcontenttypes":
                    json = GetContentTypes(context);
                    break;
                case "getitemfieldsdatafromquerystring":
                    json = GetItemFieldsDataFromQueryString(context);
                    break;
                case "getavailableforeditfields":
                    json = GetAvailableForEditFields(context);
                    break;
                default:
                    throw new NotImplementedException(c);
            }
            ResponseJson(context, json);
        }

        /// <summary>
        /// Writes JSON string to response
        /// </summary>
        /// <param name="json">JSON string</param>
        public void ResponseJson(HttpContext context, string json)
        {
            context.Response.ContentType = "application/json";
            context.Response.Write(json);
        }


        /// <summary>
        /// Gets ContentTypes data
        /// </summary>
        private string GetContentTypes(HttpContext context)
        {
            var listID = context.Request.QueryString["listID"];

            Validation.ArgumentNotNullOrEmpty(listID, "ListID");

            // Produces one entry per allowed content type of the list, each with the content type
            // ID and that type's required fields.
            var res = SerializeHelper.Serialize<List<FileUploaderHtml.Model.ContentTypeInfo>>(SPContext.Current.Web.Lists[new Guid(listID)].RequiredFields());

            return res;
        }


        /// <summary>
        /// Gets editable for user fields for the list
        /// </summary>
        private string GetEditableFields(HttpContext context)
        {
            var listID = context.Request.QueryString["listID"];
            bool forQueryString;
            // TryParse leaves false when the parameter is missing or not a boolean text, so
            // filtering applies only to values such as "true" or "True".
            bool.TryParse(context.Request.QueryString["forQueryString"], out forQueryString);

            Validation.ArgumentNotNullOrEmpty(listID, "ListID");

            IEnumerable<SPField> fields = FieldControlsProvider.GetEditableFields(SPContext.Current.Web.Lists[new Guid(listID)]);

            // Drops managed metadata fields and multi-line text (Note) fields from the result.
            if (forQueryString)
                fields = fields.Where(f => !f.IsTaxonomyField() && f.Type != SPFieldType.Note);

            return SerializeHelper.Serialize(fields.Select(p => new ItemField(p)));
        }

        /// <summary>
        /// Gets available for edit fields
        /// </summary>
        private string GetAvailableForEditFields(HttpContext context)
        {
            var listID = context.Request.QueryString["listID"];
            Validation.ArgumentNotNullOrEmpty(listID, "ListID");

            var allowedFieldsIDs = new List<string>();
            string queryStringPrefix = string.Empty;
            if (!string.IsNullOrEmpty(context.Request.QueryString["QueryStringPrefix"]))
            {
                // Example: QueryStringPrefix=up gives "up_", so the field list is read from
                // "up_fields" instead of "fields".
                queryStringPrefix = context.Request.QueryString["QueryStringPrefix"] + "_";
            }

            var allowedFields = context.Request.QueryString[queryStringPrefix + Constants.AvailableFieldQueryParameterName];
            // Without a field list, the result is an empty JSON array and required fields are not
            // added either.
            if (!string.IsNullOrEmpty(allowedFields))
            {
                var list = SPContext.Current.Web.Lists[new Guid(listID)];
                // Names are comma separated with empty entries dropped; the IDs of found fields
                // are added in the order given.
                foreach (var f in allowedFields.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    SPField field = list.Fields.GetFieldByInternalName(f);
                    if (field != null)
                    {
                        allowedFieldsIDs.Add(field.Id.ToString());
                    }
                }

                // Required fields are appended after the requested ones, except File fields, and
                // an ID already present is not added twice. Example: fields=Title with required
                // Title and Code gives the IDs of Title and Code, Title once.
                var requiredFields = list.Fields.OfType<SPField>().Where(f => f.Required);
                foreach (var requiredField in requiredFields)
                {
                    string fid;
                    if (requiredField.Type != SPFieldType.File)
                    {
                        fid = requiredField.Id.ToString();
                        if (!allowedFieldsIDs.Any(s => s == fid))
                        {
                            allowedFieldsIDs.Add(fid);
                        }
                    }
                }
            }
            return SerializeHelper.Serialize(allowedFieldsIDs);
        }

        /// <summary>
        /// Gets Query String Fields values
        /// </summary>
        private string GetItemFieldsDataFromQueryString(HttpContext context)
        {
            NameValueCollection queryString = context.Request.QueryString;

            ItemFieldsValues data = new ItemFieldsValues();


            var listID = context.Request.QueryString["listID"];
            Validation.ArgumentNotNullOrEmpty(listID, "ListID");

            var list = SPContext.Current.Web.Lists[new Guid(listID)];

            string queryStringPrefix = string.Empty;
            if (!string.IsNullOrEmpty(context.Request.QueryString["QueryStringPrefix"]))
            {
                queryStringPrefix = context.Request.QueryString["QueryStringPrefix"] + "_";
            }

            // Every query key is tested. With no prefix this includes keys such as "listID" and
            // "c", which count only if a field matches them.
            foreach (var qskey in queryString.AllKeys)
            {
                var qsr = qskey;
                if (!string.IsNullOrEmpty(queryStringPrefix))
                {
                    // With a prefix, keys lacking it, including null keys, are ignored and the
                    // prefix is stripped. Example: "up_Title=Report" fills the Title field.
                    if (qskey == null || !qskey.StartsWith(queryStringPrefix))
                    {
                        continue;
                    }
                    else
                    {
                        qsr = qskey.Substring(queryStringPrefix.Length);
                    }
                }
                if (list.Fields.ContainsField(qsr))
                {
                    // A failure on one field is traced and skipped, so the other fields still
                    // reach the response.
                    try
                    {
                        var field = list.Fields.GetFieldByInternalName(qsr);
                        if (field.IsTaxonomyField())
                        {
                            // Managed metadata fields take the metadata path; all other fields
                            // take the plain value path.
                            data.AddMetadataFieldValue(field, queryString[qskey]);
                        }
                        else
                        {
                            data.AddFieldValue(field, queryString[qskey]);
                        }
                    }
                    catch (Exception e)
                    {
                        PriradorTraceProvider.WriteTrace(e.ToString());
                    }
                }
            }

            return SerializeHelper.Serialize<ItemFieldsValues>(data);
        }


        /// <summary>
        /// Processes POST request: Update field value
        /// </summary>
        private void ProcessUpdateField(HttpContext context)
        {
            Stream stream = context.Request.InputStream;
            Encoding encoding = context.Request.ContentEncoding;
            var listID = context.Request.QueryString["listID"];
            var itemID = context.Request.QueryString["itemID"];
            Validation.ArgumentNotNullOrEmpty(listID, "ListID");
            Validation.ArgumentNotNullOrEmpty(itemID, "ItemID");

            // Throws FormatException when itemID is not an integer.
            var qsitemID = int.Parse(itemID);

            string requestBody = string.Empty;
            // The body is read and parsed once before the retry loop, so each retry reuses the
            // same parsed values.
            using (StreamReader reader = new StreamReader(stream, encoding))
            {
                requestBody = reader.ReadToEnd();
            }

            // Expects a JSON array of field values; an empty body makes DeserializeFromJSON throw
            // ArgumentNullException.
            List<ItemFieldValue> data = SerializeHelper.DeserializeFromJSON<List<ItemFieldValue>>(requestBody);

            // Up to five attempts, 500 ms apart. Each attempt loads the item again, so a retry
            // starts from the stored state, not from a half-modified copy.
            const int RetryCount = 5;
            Exception exception = null;

            for (var retry = 0; retry < RetryCount; retry++)
            {
                try
                {
                    var listItem = SPContext.Current.Web.Lists[new Guid(listID)].GetItemById(qsitemID);
                    
                    foreach (ItemFieldValue field in data)
                    {
                        // The "ContentType" entry is written to ContentTypeId, using the sent
                        // value as the content type ID.
                        if (field.FieldInternalName == "ContentType")
                        {
                            listItem["ContentTypeId"] = field.Value;
                            continue;
                        }
                        else
                        {
                            if (field.Type == "DateTime")
                            {
                                long javaScriptTicks;
                                // A DateTime value that is not an integer leaves the field
                                // unchanged without error.
                                if (long.TryParse(field.Value, out javaScriptTicks))
                                {
                                    // Milliseconds since the Unix epoch turned into .NET ticks:
                                    // 10,000 ticks per ms plus the epoch offset. Example: 0 gives
                                    // 1970-01-01 00:00 UTC, stored as the server's local time.
                                    javaScriptTicks = (javaScriptTicks * TimeSpan.TicksPerMillisecond) + 621355968000000000;
                                    DateTime spNetDateTime = new DateTime(javaScriptTicks, DateTimeKind.Utc).ToLocalTime();
                                    listItem[field.FieldInternalName] = spNetDateTime;
                                }
                            }
                            else
                            {
                                // Every other field type is assigned the raw string sent by the
                                // client.
                                listItem[field.FieldInternalName] = field.Value;
                            }
                        }
                    }
                    // SystemUpdate(false) saves without changing Modified or Modified By and
                    // without creating a new version.
                    listItem.SystemUpdate(false);
                    var file = listItem.File;
                    // A checked-out document is checked in as a major version so the new values
                    // become visible.
                    if (file != null && file.CheckedOutByUser != null)
                    {
                        file.CheckIn("Prirador.Uploader", SPCheckinType.MajorCheckIn);
                        file.Update();
                    }
                    // Clearing the stored exception marks success, so nothing is rethrown after
                    // the loop.
                    exception = null;
                    break;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    System.Threading.Thread.Sleep(500);
                }
            }
            // After five failed attempts the last exception is rethrown to the caller.
            if (exception != null)
            {
                throw exception;
            }

        }
    }
}
