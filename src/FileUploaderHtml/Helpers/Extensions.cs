using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using FileUploaderHtml.Model;
using Microsoft.Office.DocumentManagement.VideoSets;
using Microsoft.SharePoint;

namespace FileUploaderHtml.Helpers
{
    internal static class Extensions
    {
        /// <summary>
        /// Removes each forbidden character from the name, for Upload and Attachments alike. The
        /// characters are deduplicated and escaped into one character class, "]" and "-" included;
        /// each one is removed, not replaced. Example: "a#b%.docx" with "#%" becomes "ab.docx".
        /// </summary>
        internal static string RemoveForbiddenSymbols(this string name, string forbiddenSymbols)
        {
            if (string.IsNullOrEmpty(forbiddenSymbols))
                return name;
            string re = new string(new HashSet<char>(forbiddenSymbols).ToArray());
            var sanitizerRegex = new Regex(string.Format("[{0}]", Regex.Escape(re).Replace("]", @"\]").Replace("-", @"\-")));
            return sanitizerRegex.Replace(name, "");
        }

        /// <summary>
        /// Registers client script for the page if it is not registered yet
        /// </summary>
        /// <param name="page">Page object</param>
        /// <param name="script">Client script info</param>
        internal static void RegisterPriradorScript(this Page page, VScript script)
        {
            // Registration is keyed by page type and script name, so repeated calls add the
            // include only once.
            if (!page.ClientScript.IsClientScriptIncludeRegistered(page.GetType(), script.Name))
                page.ClientScript.RegisterClientScriptInclude(page.GetType(), script.Name, script.Path);
        }

        /// <summary>
        /// Checks is there any taxonomy fields in list
        /// </summary>
        /// <param name="list">SPList object</param>
        /// <returns>Returns true if there is any TaxonomyFieldType or TaxonomyFieldTypeMulti field exists</returns>
        internal static bool HasMetadataFields(this SPList list)
        {
            Validation.ArgumentNotNull(list, "SPList");
            bool hasMetadataFields = false;
            // Stops at the first taxonomy field; an empty field collection yields false.
            foreach (SPField f in list.Fields)
                if (f.IsTaxonomyField())
                {
                    hasMetadataFields = true;
                    break;
                }
            return hasMetadataFields;
        }

        /// <summary>
        /// Checks is it taxonomy field
        /// </summary>
        internal static bool IsTaxonomyField(this SPField f)
        {
            return f.TypeAsString == "TaxonomyFieldType" || f.TypeAsString == "TaxonomyFieldTypeMulti";
        }        

        /// <summary>
        /// Returns one entry per allowed content type with only its required fields, so a type
        /// without required fields still appears with an empty list.
        /// </summary>
        internal static List<ContentTypeInfo> RequiredFields(this SPList list)
        {
            var res = new List<ContentTypeInfo>();
            // Hidden types and those excluded by the root folder order are left out here.
            foreach (SPContentType ct in list.GetAllowedContentTypes())
            {
                var fieldlist = new List<SPField>();
                foreach (SPField f in ct.Fields)
                {
                    if (f.Required) fieldlist.Add(f);
                }

                var d = new ContentTypeInfo(ct.Id.ToString(), fieldlist);
                res.Add(d);
            }

            return res;
        }

        /// <summary>
        /// Gets items allowed content types
        /// </summary>
        internal static IEnumerable<SPContentType> GetAllowedContentTypes(this SPList list)
        {
            Validation.ArgumentNotNull(list, "SPList");
            var allowedContentTypes = new List<SPContentType>();
            var contentTypes = list.ContentTypes;

            // Use the RootFolder.UniqueContentTypeOrder property to return
            // items from the UniqueContentTypeOrder property if it is set.
            // If the UniqueContentTypeOrder property has not been set, 
            // then return items from the ContentTypes property.
            var allowedCts = list.RootFolder.UniqueContentTypeOrder;

            foreach (SPContentType ct in contentTypes)
            {
                if (!ct.Hidden)
                {
                    // A null order means every visible content type is allowed.
                    if (allowedCts == null || allowedCts.FirstOrDefault(u => u.Id == ct.Id) != null)
                    {
                        // Check to see if the content type has been selected for use with the item.
                        // Base content type IDs with Custom ID Suffix. This can always be selected
                        // Base content type IDs. Can only be selected only if there is no BaseCT-CustomID type.
                        string ctId = ct.Id.ToString();
                        // Folder-based types, those with "0x0120" in the ID, are skipped unless
                        // the ID also contains "0x0120D520A80", which is the Video Set prefix that
                        // HasVideoSet also checks.
                        if (ctId.Contains("0x0120D520A80") || !ctId.Contains("0x0120"))
                        {
                            allowedContentTypes.Add(ct);
                        }
                    }
                }
            }
            return allowedContentTypes;
        }

        /// <summary>
        /// Checks whether the list has a visible Video Set content type
        /// </summary>
        internal static bool HasVideoSet(this SPList list)
        {
            Validation.ArgumentNotNull(list, "SPList");
            var contentTypes = list.ContentTypes;

            foreach (SPContentType ct in contentTypes)
            {
                if (!ct.Hidden)
                {
                    string ctId = ct.Id.ToString();
                    // This is the same ID test GetAllowedContentTypes uses to let Video Set types
                    // through; hidden types do not count.
                    if (ctId.Contains("0x0120D520A80"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets fields allowed for content type
        /// </summary>
        internal static List<SPField> GetAllowedFields(this SPContentType type)
        {
            Validation.ArgumentNotNull(type, "Type");

            return GetAllowedFields(type.Fields);
        }

        /// <summary>
        /// Gets fields allowed for default content type
        /// </summary>
        internal static List<SPField> GetAllowedFields(this SPList list)
        {
            Validation.ArgumentNotNull(list, "Type");

            return GetAllowedFields(list.Fields);
        }
        /// <summary>
        /// Gets visible fields that can be edited by current user
        /// </summary>
        /// <param name="fields">SPFieldCollection object</param>
        internal static List<SPField> GetAllowedFields(this SPFieldCollection fields)
        {
            Validation.ArgumentNotNull(fields, "fields");
            var allowed = new List<SPField>();

            foreach (SPField f in fields)
            {
                // Leaves out hidden, file, computed and read-only fields, plus the content type
                // and attachments fields, so only values a user can type in are offered.
                if (!f.Hidden
                    && f.Type != SPFieldType.File
                    && f.Type != SPFieldType.Computed
                    && !f.ReadOnlyField
                    && f.Id != SPBuiltInFieldId.ContentType
                    && f.Id != SPBuiltInFieldId.Attachments
                    )
                {
                    allowed.Add(f);
                }
            }
            return allowed;
        }
    }
}
