/*
 * Builds input controls for a list's editable fields and moves values into and out of them.
 * GetEditableFields chooses the fields, and GetFieldControl creates one control per field: a
 * rich-text box, a taxonomy picker or the field's own rendering control in New mode. The Get and
 * Set value methods then read or fill those controls by their concrete type.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Web;
using FileUploaderHtml.Helpers;
using FileUploaderHtml.Model;

namespace FileUploaderHtml.DataProviders
{
    class FieldControlsProvider
    {
        internal IDictionary<SPField, System.Web.UI.Control> GetControlsForFields(SPList list)
        {
            // Throws before any field is read, so the message carries no parameter name.
            if (list == null)
                throw new ArgumentNullException();

            Dictionary<SPField, System.Web.UI.Control> controls = new Dictionary<SPField, System.Web.UI.Control>();
            var fields = GetEditableFields(list);

            foreach (SPField field in fields)
            {
                controls.Add(field, GetFieldControl(field));
            }

            return controls;
        }

        /// <summary>
        /// The field must belong to a list, because ParentList is used for the list id, the site
        /// and the default view. Rich text is checked first, so a field that is both rich text and
        /// taxonomy gets the rich-text box.
        /// </summary>
        internal static System.Web.UI.Control GetFieldControl(SPField field)
        {
            System.Web.UI.Control fieldControl = null;

            var list = field.ParentList;
            var listId = list.ID;

            if (field.FieldRenderingControl is RichTextField)
            {
                // Replaces the field's own rich-text control with a six-row, multi-line text box
                // in compatible rich-text mode.
                fieldControl = new InputFormTextBox
                {
                    RichText = true,
                    RichTextMode = Microsoft.SharePoint.SPRichTextMode.Compatible,
                    Rows = 6,
                    TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine,
                    EnableViewState = true
                };
            }
            else if (field.IsTaxonomyField())
            {
                fieldControl = Helpers.TaxonomyUtils.AddTaxonomyControl(list.ParentWeb.Site, field);
            }
            else
            {
                // The rendering control is bound to this list, in New mode, by internal name, so
                // it renders as an empty new-item input.
                BaseFieldControl control = field.FieldRenderingControl;
                control.ControlMode = SPControlMode.New;
                control.ListId = listId;
                control.FieldName = field.InternalName;

                // Builds a context for the list's default view on the current HTTP request, so the
                // control resolves its field without an item.
                SPContext renderContext = SPContext.GetContext(HttpContext.Current, list.DefaultView.ID, listId, list.ParentWeb);
                control.RenderContext = renderContext;

                fieldControl = control;
            }

            return fieldControl;
        }

        internal static IEnumerable<SPField> GetEditableFields(SPList list)
        {
            var fieldsToEdit = new List<SPField>();
            var fields = list.Fields;
            foreach (SPField field in fields)
            {
                // Keeps a field only if it is visible, is not the file field, is not read-only,
                // and is neither the content type nor the attachments field.
                bool isEdit = !field.Hidden
                    && !field.Type.Equals(SPFieldType.File)
                    && !field.ReadOnlyField
                    && !field.Id.Equals(SPBuiltInFieldId.ContentType)
                    && !field.Id.Equals(SPBuiltInFieldId.Attachments);

                if (isEdit)
                    fieldsToEdit.Add(field);
            }

            return fieldsToEdit;
        }

        /// <summary>
        /// The value a field control holds: text boxes give their text, field controls their value,
        /// and the taxonomy picker its "Label|guid" pairs.
        /// </summary>
        internal static object GetFieldControlValue(System.Web.UI.Control ctrl)
        {
            if (ctrl is InputFormTextBox)
                return ((InputFormTextBox)ctrl).Text;
            if (ctrl is BaseFieldControl)
                return ((BaseFieldControl)ctrl).Value;
            // Any control that is not a text box or field control goes to the taxonomy helper,
            // including ones it was not built for.
            return TaxonomyUtils.GetTaxonomyValue(ctrl);
        }

        /// <summary>
        /// Taxonomy pickers match neither type and are left unchanged; SetTaxonomyFieldValue fills
        /// them.
        /// </summary>
        internal static void SetFieldValue(System.Web.UI.Control ctrl, ItemFieldValue value)
        {
            if (ctrl is InputFormTextBox)
                ((InputFormTextBox)ctrl).Text = value.Value;
            else if (ctrl is BaseFieldControl)
                ((BaseFieldControl)ctrl).Value = value.GetFormattedValue();
        }

        internal static void SetTaxonomyFieldValue(System.Web.UI.Control ctrl, MetadataFieldValue value)
        {
            var taggingControl = ctrl as Microsoft.SharePoint.Taxonomy.TaxonomyWebTaggingControl;
            // Controls of any other type are ignored rather than causing an error.
            if (taggingControl != null)
                taggingControl.Text = value.Terms;
        }
    }
}
