/*
 * Connects SharePoint managed metadata fields with the upload forms. It builds a tagging picker
 * for a taxonomy field and reads the picker's text back. It converts a submitted label/guid value
 * into a MetadataValue carrying its term store, term set and group names for JSON output, and
 * writes label/guid pairs back onto a list item. The picker builder and the metadata reader return
 * null for non-taxonomy fields, so callers can test the result to see whether the field needed
 * taxonomy handling.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using FileUploaderHtml.DataObj;
using System.Web.UI;
using FileUploaderHtml.Model;

namespace FileUploaderHtml.Helpers
{
    internal static class TaxonomyUtils
    {
        /// <summary>
        /// Returns null both when the field is not a TaxonomyField and when the site has no term
        /// stores.
        /// </summary>
        internal static Control AddTaxonomyControl(SPSite site, SPField field)
        {
            var taxonomyField = field as TaxonomyField;
            if (taxonomyField == null)
                return null;

            var session = new TaxonomySession(site);

            var taxonomyPickerControl = new TaxonomyWebTaggingControl();
            taxonomyPickerControl.IsMulti = taxonomyField.AllowMultipleValues;
            taxonomyPickerControl.IsAddTerms = true;

            if (session.TermStores.Count > 0)
            {
                // The picker's SspId list gets the default keywords store for keyword fields and
                // the session's first store for other fields; SSPList below still carries the
                // field's own store id.
                var termStoreId = taxonomyField.IsKeyword ? session.DefaultKeywordsTermStore.Id : session.TermStores[0].Id;

                // Keyword fields let users type new terms and search across term sets, but only
                // within the one store.
                if (taxonomyField.IsKeyword)
                {
                    taxonomyPickerControl.AllowFillIn = true;
                    taxonomyPickerControl.IsAddTerms = true;
                    taxonomyPickerControl.IsSpanTermSets = true;
                    taxonomyPickerControl.IsSpanTermStores = false;
                }

                taxonomyPickerControl.SspId.Add(termStoreId);

                taxonomyPickerControl.FieldName = field.Title;
                taxonomyPickerControl.FieldId = field.Id.ToString();

                taxonomyPickerControl.SSPList = taxonomyField.SspId.ToString();
                taxonomyPickerControl.AnchorId = taxonomyField.AnchorId;
                taxonomyPickerControl.TermSetList = taxonomyField.TermSetId.ToString();
            }
            else
            {
                taxonomyPickerControl = null;
            }
            return taxonomyPickerControl;
        }
        /// <summary>
        /// The control must be a TaxonomyWebTaggingControl; a control of any other type fails the
        /// cast.
        /// </summary>
        internal static string GetTaxonomyValue(Control returnObject)
        {
            var taggingControl = (TaxonomyWebTaggingControl)returnObject;
            return taggingControl.Text;
        }

        /// <summary>
        /// Returns null for non-taxonomy fields and for null or empty values. Otherwise the value's
        /// text is parsed as label/guid pairs, so its string form must be in that format.
        /// </summary>
        internal static JSObject GetMetadataValue(SPField f, object value)
        {
            var taxonomyField = f as TaxonomyField;

            if (taxonomyField == null || value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return null;
            }

            var tsValue = new MetadataValue();

            // The term store is looked up by the field's own SspId, and the names of its term set
            // and group are copied for the client.
            var session = new TaxonomySession(f.ParentList.ParentWeb.Site);
            var ts = session.TermStores[taxonomyField.SspId];
            var termSet = ts.GetTermSet(taxonomyField.TermSetId);
            tsValue.FieldName = taxonomyField.InternalName;
            tsValue.TermStoreName = ts.Name;
            tsValue.TermSetName = termSet.Name;
            tsValue.TermGroupName = termSet.Group.Name;

            // Each parsed pair becomes a TermValue holding its label and the pair's full string
            // form.
            if (taxonomyField.AllowMultipleValues)
            {
                var valueCollection = new TaxonomyFieldValueCollection(taxonomyField);
                valueCollection.PopulateFromLabelGuidPairs(value.ToString());
                foreach (var v in valueCollection)
                {
                    tsValue.Terms.Add(new TermValue
                    {
                        Label = v.Label,
                        FullName = v.ToString()
                    });
                }
            }
            else
            {
                var v = new TaxonomyFieldValue(taxonomyField);
                v.PopulateFromLabelGuidPair(value.ToString());
                tsValue.Terms.Add(new TermValue
                {
                    Label = v.Label,
                    FullName = v.ToString()
                });
            }

            return tsValue;
        }

        /// <summary>
        /// Sets a managed metadata field of the item from the value's "Label|guid" pairs, one for a
        /// single-value field and any number, separated by ';', for a multi-value one.
        /// </summary>
        internal static void SetTaxonomyFieldValue(SPListItem item, MetadataFieldValue value)
        {
            // The cast assumes the internal name resolves to a taxonomy field; a field of any
            // other type fails here.
            var taxonomyField = (TaxonomyField)item.Fields.GetFieldByInternalName(value.FieldInternalName);
            if (taxonomyField.AllowMultipleValues)
            {
                var valueCollection = new TaxonomyFieldValueCollection(taxonomyField);
                valueCollection.PopulateFromLabelGuidPairs(value.Terms);
                taxonomyField.SetFieldValue(item, valueCollection);
            }
            else
            {
                var v = new TaxonomyFieldValue(taxonomyField);
                v.PopulateFromLabelGuidPair(value.Terms);
                taxonomyField.SetFieldValue(item, v);
            }
        }

        /// <summary>
        /// A required taxonomy control is valid once it holds a value.
        /// </summary>
        internal static bool ValidateControl(Control control, out string message)
        {
            var isValid = !string.IsNullOrEmpty(GetTaxonomyValue(control));
            message = isValid ? string.Empty : "You must specify a value for this required field.";
            return isValid;
        }
    }
}
