/*
 * Modal dialog page that shows an edit control for each editable field of the list named by the
 * listId query parameter and, on save, returns the entered values to the opener. Controls are
 * rebuilt on every load by FieldControlsProvider and given IDs derived from each field's GUID,
 * which is how GetFieldValue and ValidateForm find them again. Save converts each non-empty value
 * into a Field holding text, lookup or user IDs, or the field's text form; managed metadata values
 * become a MetadataValue instead. Both lists are written as JSON into a script that commits the
 * popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.WebControls;
using FileUploaderHtml.DataProviders;
using FileUploaderHtml.DataObj;
using System.Web.Script.Serialization;
using FileUploaderHtml.Helpers;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.Utilities;

namespace FileUploaderHtml.Pages
{
    public class ItemEditPage : LayoutsPageBase
    {
        private readonly string ListIdQueryStringName = "listId";
        /// <summary>
        /// Each field control's ID is this prefix plus the field GUID with '-' replaced by '_'.
        /// AddFieldControl, GetFieldValue and ValidateForm must all build the ID the same way.
        /// </summary>
        private readonly string FieldControlIdPrefix = "fldx_";
        private WebDataProvider _webDataProvider;
        private FieldControlsProvider _fieldControlsProvider;

        private SPList list;
        private Table tblFields;
        protected Panel pnlControls;
        protected Button btnSave;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            _webDataProvider = new WebDataProvider(SPContext.Current.Web);
            _fieldControlsProvider = new FieldControlsProvider();

            var listId = GetListIdFromQueryString();
            // A missing listId gives Guid.Empty and is rejected; a malformed one already throws in
            // the Guid constructor.
            if (listId.Equals(Guid.Empty))
            {
                throw new ArgumentException("Invalid List ID");
            }

            list = _webDataProvider.GetListById(listId);
            if (list == null)
            {
                throw new NullReferenceException("List");
            }

            AddSubscriptions();
            AddLocalizations();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Controls are recreated on every request, postbacks included, so posted values can be
            // loaded into them before the Save click handler reads them.
            MakeControls();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.DataBind();
        }

        private void AddSubscriptions()
        {
            btnSave.Click += btnSave_Click;
        }

        private void AddLocalizations()
        {
            btnSave.Text = GetLocalizedString("EditPropertiesPage_ButtonOK");
        }

        protected string GetLocalizedString(string key)
        {
            return ResourceHelper.GetLocalizedString(key);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {

            // Fields are read from the list again and must match those MakeControls built controls
            // for; a field without a control fails validation.
            var fields = FieldControlsProvider.GetEditableFields(list);

            if (ValidateForm(fields))
            {
                var jsonObjects = new JSList();
                var taxonomyObjects = new JSList();
                foreach (var field in fields)
                {
                    var value = GetFieldValue(field.Id);

                    // Fields left empty are skipped, so they appear in neither JSON list.
                    if (value != null && !string.IsNullOrEmpty(value.ToString()))
                    {
                        var finalValue = string.Empty;
                        var type = string.Empty;


                        // Taxonomy values go only to the metadata list; finalValue stays empty, so
                        // no Field entry is added for them.
                        if (field.IsTaxonomyField())
                        {
                            taxonomyObjects.Add(TaxonomyUtils.GetMetadataValue(field, value));
                        }

                        else if (field.Type == SPFieldType.Text)
                        {
                            finalValue = value.ToString();
                        }

                        else if (field.Type == SPFieldType.Lookup)
                        {
                            var f = field as SPFieldLookup;
                            if (!f.AllowMultipleValues)
                            {
                                // A single lookup is parsed from its "id;#text" form and sent as
                                // the ID alone, so "3;#Sales" gives "3".
                                var spLookupValue = new SPFieldLookupValue(value.ToString());
                                finalValue = spLookupValue.LookupId.ToString();
                                type = spLookupValue.GetType().ToString();
                            }
                            else
                            {
                                // Multiple lookups become a comma-separated list of IDs, so
                                // "3;#A;#5;#B" gives "3,5" once the trailing comma is removed.
                                var spLookupValueCol = new SPFieldLookupValueCollection(value.ToString());
                                foreach (var l in spLookupValueCol)
                                {
                                    finalValue += l.LookupId + ",";
                                }
                                finalValue = finalValue.Remove(finalValue.Length - 1, 1);
                                type = spLookupValueCol.GetType().ToString();
                            }
                        }

                        else if (field.Type == SPFieldType.User)
                        {
                            var f = field as SPFieldUser;
                            if (!f.AllowMultipleValues)
                            {
                                var spUserValue = new SPFieldUserValue(field.ParentList.ParentWeb, value.ToString());
                                SPUser v = null;
                                // When the value has no display name, the raw text is resolved as
                                // a login name. Either way EnsureUser returns the site user,
                                // adding it to the web if needed, and that user's ID is sent.
                                if (string.IsNullOrEmpty(spUserValue.LookupValue))
                                {
                                    v = field.ParentList.ParentWeb.EnsureUser(value.ToString());
                                }
                                else
                                {
                                    v = field.ParentList.ParentWeb.EnsureUser(spUserValue.LookupValue);
                                }
                                finalValue = v.ID.ToString();
                                type = spUserValue.GetType().ToString();
                            }
                            else
                            {
                                var spUserValueCol = new SPFieldUserValueCollection(field.ParentList.ParentWeb, value.ToString());
                                foreach (var l in spUserValueCol)
                                {
                                    // Each user is resolved by its display value and its ID
                                    // appended, giving for example "7,12".
                                    var user = field.ParentList.ParentWeb.EnsureUser(l.LookupValue);
                                    finalValue = finalValue + user.ID + ",";
                                }
                                finalValue = finalValue.Remove(finalValue.Length - 1, 1);
                                type = spUserValueCol.GetType().ToString();
                            }
                        }

                        else
                        {
                            // Any other field type is sent as the field's own text form of the
                            // value.
                            finalValue = field.GetFieldValueAsText(value);
                        }

                        if (!string.IsNullOrEmpty(finalValue))
                        {
                            if (string.IsNullOrEmpty(type))
                            {
                                // Text and other fields carry the CLR type name of the raw value,
                                // such as System.String. Lookup and user values carry the name of
                                // their SharePoint value type.
                                type = value.GetType().ToString();
                            }
                            jsonObjects.Add(new Field
                            {
                                Type = type,
                                Name = field.InternalName,
                                Value = finalValue
                            });
                        }
                    }
                }

                // Without taxonomy values the second array element is empty text, so the script
                // receives "[fields,]".
                var metadataObjText = taxonomyObjects.Count > 0 ? taxonomyObjects.ToJson() : string.Empty;
                var fieldsObjText = jsonObjects.ToJson();
                CloseModalDialog(fieldsObjText, metadataObjText);
            }

        }

        private void CloseModalDialog(string retval, string metaretval)
        {
            // The JSON is inserted directly as JavaScript literals and handed to commitPopup on
            // the hosting dialog frame. Ending the response stops normal page rendering.
            Context.Response.Write(string.Format("<script type='text/javascript'>window.frameElement.commitPopup([{0},{1}]);</script>", retval, metaretval));
            Context.Response.Flush();
            Context.Response.End();
        }

        private object GetFieldValue(Guid id)
        {
            var ctrlId = FieldControlIdPrefix + id.ToString().Replace("-", "_");

            Control ctrl = null;

            // The page's top-level controls are searched in order, and the search stops at the
            // first match.
            if (Controls != null)
            {
                foreach (Control c in Controls)
                {
                    ctrl = WebHelper.FindControlRecursive(c, ctrlId);
                    if (ctrl != null)
                    {
                        break;
                    }
                }
            }

            if (ctrl != null)
            {
                // A drop-down is treated as holding a content type ID, so its selected value is
                // wrapped as an SPContentTypeId; every other control's value comes from
                // FieldControlsProvider.
                if (ctrl is DropDownList)
                {
                    return new SPContentTypeId(((DropDownList)ctrl).SelectedValue);
                }
                else
                {
                    return FieldControlsProvider.GetFieldControlValue(ctrl);
                }
            }

            return null;
        }

        private bool ValidateForm(IEnumerable<SPField> fields)
        {

            bool valid = true;

            foreach (var field in fields)
            {
                var ctrlId = FieldControlIdPrefix + field.Id.ToString().Replace("-", "_");

                // A missing control, or any failing validator inside one, makes the whole form
                // invalid, and checking stops at the first failure.
                var ctrl = WebHelper.FindControlRecursive(this, ctrlId);

                if (ctrl == null || !ValidateControl(ctrl.ID))
                {
                    valid = false;
                    break;
                }
            }

            return valid;
        }

        private bool ValidateControl(string controlId)
        {
            bool valid = true;

            // Each failing validator's parent chain is walked; if the validator sits anywhere
            // under the control with this ID, that control is invalid.
            foreach (IValidator v in Page.Validators)
            {
                if (!v.IsValid)
                {
                    Control ctrl = (v as Control).Parent;
                    while (ctrl != null)
                    {
                        if (ctrl.ID != null && ctrl.ID.Equals(controlId))
                        {
                            valid = false;
                            break;
                        }
                        ctrl = ctrl.Parent;
                    }

                    if (!valid)
                        break;
                }
            }

            return valid;
        }

        private void MakeControls()
        {
            pnlControls.Controls.Clear();

            // GetControlsForFields pairs each field, as the key, with the control to show for it.
            var fieldControls = _fieldControlsProvider.GetControlsForFields(list);

            tblFields = new Table();

            foreach (var kvp in fieldControls)
            {
                AddFieldControl(kvp.Key, kvp.Value);
            }

            pnlControls.Controls.Clear();
            pnlControls.Controls.Add(tblFields);
        }

        private void AddFieldControl(SPField field, Control c)
        {
            var tr = new TableRow();
            var tdLabel = new TableCell();
            var tdControl = new TableCell();

            tdLabel.CssClass = "ms-formlabel";
            tdLabel.Style.Add("white-space", "nowrap");
            tdLabel.Style.Add("width", "150px");
            tdControl.CssClass = "ms-formbody";

            var title = new LiteralControl();
            title.Text = field.Title;
            // The label literal gets its own GUID-based ID with an "lc" prefix, so it never
            // clashes with the fldx_ control ID.
            title.ID = "lc" + field.Id.ToString().Replace("-", "_");
            tdLabel.Controls.Add(title);

            if (field.Required)
            {
                tdLabel.Controls.Add(new LiteralControl("<span style=\"color:Red;\">*</span>"));
            }
            tdLabel.Wrap = false;

            c.ID = FieldControlIdPrefix + field.Id.ToString().Replace("-", "_");
            tdControl.Controls.Add(c);

            tr.Cells.Add(tdLabel);
            tr.Cells.Add(tdControl);

            tblFields.Rows.Add(tr);
        }

        private Guid GetListIdFromQueryString()
        {
            var sListId = Request.QueryString[ListIdQueryStringName];
            return !string.IsNullOrEmpty(sListId) ? new Guid ( sListId ) : Guid.Empty;
        }
    }
}
