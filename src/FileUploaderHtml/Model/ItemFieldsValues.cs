/*
 * Collects a list item's field values for transfer as JSON or as a query string. AddFieldValue
 * stores each value as text. Fields of type Invalid are routed through AddInvalidFieldValue, which
 * tags lookup-based custom fields with the invalid lookup type names that
 * ItemFieldValue.GetFormattedValue later parses. AddMetadataFieldValue keeps taxonomy values in a
 * separate list. ToJson and FromJson round-trip the object, and CreateQueryString encodes only the
 * plain field values, under an optional prefix.
 */
using System.Collections.Generic;
using FileUploaderHtml.Helpers;
using System;
using Microsoft.SharePoint;
using System.Runtime.Serialization;
using System.Web;
using System.Linq;

namespace FileUploaderHtml.Model
{
    [DataContract]
    [KnownType(typeof(ItemFieldValue))]
    [KnownType(typeof(MetadataFieldValue))]
    public class ItemFieldsValues
    {
        /// <summary>
        /// Both lists start empty, so the Add methods can append without null checks.
        /// </summary>
        public ItemFieldsValues()
        {
            FieldValues = new List<ItemFieldValue>();
            MetadataFieldValues = new List<MetadataFieldValue>();
        }

        [DataMember(Name = "fieldValues")]
        public List<ItemFieldValue> FieldValues { get; set; }


        [DataMember(Name = "metadataFieldValues")]
        public List<MetadataFieldValue> MetadataFieldValues { get; set; }

        internal void AddMetadataFieldValue(SPField f, object value)
        {
            Validation.ArgumentNotNull(f, "Field");
            Validation.ArgumentNotNull(value, "value");

            // A value is kept only if TaxonomyUtils returns metadata for it; a null result skips
            // the value without error.
            var metadata = (DataObj.MetadataValue)TaxonomyUtils.GetMetadataValue(f, value);
            if (metadata != null)
            {
                // The internal name comes from the metadata rather than from the field. The terms'
                // full names are joined with semicolons, so terms with full names X and Y become
                // "X;Y".
                MetadataFieldValues.Add(new MetadataFieldValue
                {
                    ID = f.Id.ToString(),
                    FieldInternalName = metadata.FieldName,
                    Type = f.TypeAsString,
                    FieldDisplayName = f.Title,
                    TermStoreName = metadata.TermStoreName,
                    TermGroupName = metadata.TermGroupName,
                    TermSetName = metadata.TermSetName,
                    Terms = string.Join(";", metadata.Terms.Select(t => t.FullName))
                });
            }
        }
        internal void AddFieldValue(SPField f, object value)
        {
            Validation.ArgumentNotNull(f, "Field");
            Validation.ArgumentNotNull(value, "value");
            // Fields of type Invalid (custom field types) need the rendering-type check in
            // AddInvalidFieldValue. Every other field is stored as the text from ToString.
            if (f.Type == SPFieldType.Invalid)
            {
                AddInvalidFieldValue(f, value);
                return;
            }


            string strValue = value.ToString();

            AddStringFieldValue(f, strValue);
        }

        internal string ToJson() { return SerializeHelper.SerializeToJSON(this); }

        /// <summary>
        /// Example: prefix "p" with values Title = "A B" and Status = "New" gives key p_Title =
        /// "A%20B" and key p_Status = "New". It also adds a key made of "p_" plus
        /// Constants.AvailableFieldQueryParameterName, holding "Title,Status". A null or empty
        /// prefix adds no underscore, and a repeated internal name overwrites the earlier value
        /// under the same key.
        /// </summary>
        internal string CreateQueryString(string prefix)
        {
            if (!string.IsNullOrEmpty(prefix))
            {
                prefix += "_";
            }

            // Parsing an empty string gives an empty collection whose ToString URL-encodes both
            // names and values.
            var nvc = HttpUtility.ParseQueryString(string.Empty);

            string availableFieldKey = string.Format("{0}{1}", prefix, Constants.AvailableFieldQueryParameterName);
            nvc[availableFieldKey] = string.Join(",", FieldValues.Select(fd => fd.FieldInternalName).ToList());

            foreach (var item in FieldValues)
            {
                string key = string.Format("{0}{1}", prefix, item.FieldInternalName);
                nvc[key] = item.Value;
            }

            // The encoder writes spaces as "+", while a literal plus is already encoded as %2b.
            // Replacing "+" therefore affects only spaces.
            return nvc.ToString().Replace("+", "%20");

        }

        /// <summary>
        /// Any failure, including null or empty input or malformed JSON, is traced and returns null
        /// instead of throwing.
        /// </summary>
        internal static ItemFieldsValues FromJson(string json)
        {
            try
            {
                Validation.ArgumentNotNullOrEmpty(json, "JSON");
                ItemFieldsValues result = SerializeHelper.DeserializeFromJSON<ItemFieldsValues>(json);
                return result;
            }
            catch (Exception exc)
            {
                PriradorTraceProvider.WriteTrace(exc);
                return null;
            }
        }


        #region private methods

        /// <summary>
        /// Returns the added entry so AddInvalidFieldValue can overwrite its Type.
        /// </summary>
        private ItemFieldValue AddStringFieldValue(SPField f, string strValue)
        {
            Validation.ArgumentNotNull(f, "SPField");

            ItemFieldValue ret = new ItemFieldValue(f, strValue);
            FieldValues.Add(ret);
            return ret;

        }
        private void AddInvalidFieldValue(SPField f, object value)
        {
            Validation.ArgumentNotNull(f, "Field");
            Validation.ArgumentNotNull(value, "value");

            // Custom fields that render as lookups get the multi or single invalid-lookup type,
            // depending on AllowMultipleValues. All other custom fields keep their own type
            // string.
            if (f.FieldTypeDefinition.BaseRenderingTypeName == "Lookup")
            {
                var flf = f as SPFieldLookup;
                AddStringFieldValue(f, value.ToString()).Type =
                    flf.AllowMultipleValues ? Constants.InvalidMultiLookupFieldType : Constants.InvalidLookupFieldType;
            }
            else
            {
                AddStringFieldValue(f, value.ToString());
            }
        }
        #endregion
    }
}
