using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FileUploaderHtml.DataProviders;
using FileUploaderHtml.Helpers;
using FileUploaderHtml.Model;
using Extensions = FileUploaderHtml.Helpers.Extensions;

namespace FileUploaderHtml.ControlTemplates
{
    public partial class EditItemControl : UserControl
    {
        internal ItemFieldsValues Value
        {
            get { return GetValue(); }
            set { this.value = value; }
        }

        internal SPList CurrentList { get; set; }
        internal List<string> AllowFieldIDs { get; set; }

        private SPContentType SelectedContentType
        {
            get
            {
                if (!string.IsNullOrEmpty(ddlContentTypes.SelectedValue))
                    return AllowedContentTypes.FirstOrDefault(ct => ct.Id.ToString() == ddlContentTypes.SelectedValue);
                return null;
            }
        }

        public string FieldsData { get; set; }

        private const string ChildControlPrefix = "fldx_";
        private IEnumerable<SPContentType> allowedContentTypes;
        private ItemFieldsValues value;
        private bool AllFieldsAreEditable
        {
            get { return AllowFieldIDs.Count == 0; }
        }
        private IEnumerable<SPContentType> AllowedContentTypes
        {
            get
            {
                if (allowedContentTypes == null)
                    allowedContentTypes = Extensions.GetAllowedContentTypes(CurrentList);
                return allowedContentTypes;
            }
        }

        private bool IsPredefine
        {
            get { return !string.IsNullOrEmpty(Request.QueryString["Predefine"]); }
        }


        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ddlContentTypes.SelectedIndexChanged += ddlContentTypes_SelectedIndexChanged;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (Request.HttpMethod == "POST" || (Request.HttpMethod == "GET" && IsPredefine))
            {
                if (CurrentList.ContentTypes.Count > 1)
                {
                    if (ddlContentTypes.Items.Count == 0)
                    {
                        pnlContentTypes.Visible = true;
                        ddlContentTypes.Items.Clear();
                        foreach (SPContentType contentType in AllowedContentTypes)
                        {
                            ddlContentTypes.Items.Add(new ListItem(contentType.Name, contentType.Id.ToString()));
                        }
                    }

                    if (value != null && value.FieldValues != null)
                    {
                        var contentTypeField = CurrentList.Fields[SPBuiltInFieldId.ContentType];
                        var contentTypeValue = value.FieldValues.Find(x => x.FieldInternalName == contentTypeField.InternalName);
                        if (contentTypeValue != null)
                        {
                            ddlContentTypes.ClearSelection();
                            foreach (ListItem lit in ddlContentTypes.Items)
                            {
                                if (lit.Value == contentTypeValue.Value)
                                {
                                    lit.Selected = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                    pnlContentTypes.Visible = false;
                CreateFieldsControls(GetEditableFields());
            }
        }

        private void CreateFieldsControls(IEnumerable<SPField> fields)
        {
            Validation.ArgumentNotNull(fields, "Fields");
            pnlControls.Controls.Clear();
            FieldsData = "";
            var cts = AllowedContentTypes;
            var count = cts.Count();

            foreach (SPContentType ct in cts)
            {
                Panel pn = new Panel();
                pn.ID = ct.Id.ToString();
                pnlControls.Controls.Add(pn);
                Table tbl = new Table();
                pn.Controls.Add(tbl);

                foreach (SPField field in ct.Fields)
                {
                    if (fields.FirstOrDefault(f => f.Id == field.Id) == null || field.Hidden)
                        continue;

                    var ctrl = FieldControlsProvider.GetFieldControl(field);
                    var fieldRow = AddFieldRow(field, ctrl, pn.ID);
                    tbl.Rows.Add(fieldRow);

                    if (value != null)
                    {
                        var itemFieldValue = value.FieldValues.Find(x => x.FieldInternalName == field.InternalName);
                        if (itemFieldValue != null)
                        {
                            var forFieldsData = (ctrl is RadioButtonChoiceField || ctrl is CheckBoxChoiceField ||
                                                 field.Type == SPFieldType.Lookup);
                            if (forFieldsData)
                            {
                                if (!string.IsNullOrEmpty(FieldsData))
                                    FieldsData += ", ";
                                var id = field.Id.ToString("D").ToLower().Replace("-", "_");
                                var data = HttpUtility.JavaScriptStringEncode(Convert.ToString(itemFieldValue.Value));
                                FieldsData += $"{{id:\"{id}\",data:\"{data}\" }}";
                            }
                            FieldControlsProvider.SetFieldValue(ctrl, itemFieldValue);
                        }

                        var tmField = value.MetadataFieldValues.Find(x => x.FieldInternalName == field.InternalName);
                        if (tmField != null)
                            FieldControlsProvider.SetTaxonomyFieldValue(ctrl, tmField);
                    }

                    var dropdown = ctrl as DropDownChoiceField;
                    if (dropdown != null && !field.Required)
                    {
                        dropdown.ControlMode = SPControlMode.Edit;
                        dropdown.Value = null;
                        dropdown.ItemFieldValue = null;
                        dropdown.ListItemFieldValue = null;
                    }

                    if (Extensions.IsTaxonomyField(field) && field.Required)
                    {
                        var taxonomyValidator = new CustomValidator
                                                    {
                                                        Display = ValidatorDisplay.Dynamic,
                                                        ID = ctrl.ID + "validator",
                                                        ForeColor = System.Drawing.Color.Red
                                                    };
                        taxonomyValidator.ServerValidate += TaxonomyValidate_ServerValidate;
                        fieldRow.Cells[1].Controls.Add(taxonomyValidator);
                    }
                }
                if (count > 1 && pn.ID != ddlContentTypes.SelectedValue)
                    HidePanel(pn);
            }
        }


        private void TaxonomyValidate_ServerValidate(object source, ServerValidateEventArgs args)
        {
            var cv = source as CustomValidator;
            string message;
            args.IsValid = TaxonomyUtils.ValidateControl(cv.Parent.Controls[0], out message);
            cv.ErrorMessage = message;
        }

        private TableRow AddFieldRow(SPField field, Control c, string parentID)
        {
            TableRow tr = new TableRow();
            TableCell titlecell = new TableCell();
            TableCell fieldcell = new TableCell();
            titlecell.CssClass = "ms-formlabel";
            titlecell.Style.Add("white-space", "nowrap");
            titlecell.Style.Add("width", "150px");

            fieldcell.CssClass = "ms-formbody";
            LiteralControl lc = new LiteralControl();
            lc.Text = field.Title;
            lc.ID = "lc" + GetFieldControlID(field.Id, parentID);
            titlecell.Controls.Add(lc);
            if (field.Required)
                titlecell.Controls.Add(new LiteralControl("<span style=\"color:Red;\">*</span>"));
            titlecell.Wrap = false;
            c.ID = GetFieldControlID(field.Id, parentID);
            fieldcell.Controls.Add(c);
            if (!string.IsNullOrEmpty(field.Description))
            {
                var span = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
                span.Attributes["class"] = "ms-metadata";
                span.InnerText = field.Description;
                fieldcell.Controls.Add(span);
            }
            tr.Cells.Add(titlecell);
            tr.Cells.Add(fieldcell);
            return tr;
        }

        private ItemFieldsValues GetValue()
        {
            var fields = GetEditableFields(ddlContentTypes.SelectedValue);
            ItemFieldsValues retval = null;
            if (IsPredefine || ValidateForm(fields))
            {
                retval = new ItemFieldsValues();
                foreach (SPField field in fields)
                {
                    var result = GetFieldValue(field.Id);
                    if (result != null && !string.IsNullOrEmpty(result.ToString()))
                    {
                        if (Extensions.IsTaxonomyField(field))
                            retval.AddMetadataFieldValue(field, result);
                        else
                            retval.AddFieldValue(field, result);
                    }
                }
                retval.AddFieldValue(CurrentList.Fields[SPBuiltInFieldId.ContentType], ddlContentTypes.SelectedValue);
            }
            return retval;
        }

        private object GetFieldValue(Guid id)
        {
            var cID = GetFieldControlID(id, ddlContentTypes.SelectedValue);
            Control ctrl = null;
            object retval = null;
            if (Controls != null)
            {
                foreach (Control child in Controls)
                {
                    ctrl = WebHelper.FindControlRecursive(child, cID);
                    if (ctrl != null)
                        break;
                }
            }
            if (ctrl != null)
                retval = FieldControlsProvider.GetFieldControlValue(ctrl);
            return retval;
        }

        private bool ValidateForm(IEnumerable<SPField> fields)
        {
            EnsureChildControls();
            var retval = true;
            foreach (var sPField in fields)
            {
                var realField = sPField;
                if (SelectedContentType != null)
                {
                    realField = SelectedContentType.Fields.GetFieldByInternalName(sPField.InternalName);
                }

                string cID = GetFieldControlID(realField.Id, ddlContentTypes.SelectedValue);
                var ctrl = WebHelper.FindControlRecursive(this, cID);
                if (ctrl == null || !ValidateControl(ctrl.ID))
                {
                    retval = false;
                    break;
                }
            }
            return retval;
        }

        private bool ValidateControl(string controlId)
        {
            var retval = true;
            foreach (IValidator val in Page.Validators)
            {
                if (!val.IsValid)
                {
                    var ctrl = val as Control;
                    if (ctrl != null && ctrl.ID != null && ctrl.ID.Contains(ddlContentTypes.SelectedValue))
                    {
                        retval = false;
                        break;
                    }
                }
            }
            return retval;
        }

        private string GetFieldControlID(Guid fieldID, string contentTypeID)
        {
            // With one content type the drop-down stays empty; its controls carry that type's ID.
            if (string.IsNullOrEmpty(contentTypeID))
                contentTypeID = AllowedContentTypes.Select(ct => ct.Id.ToString()).FirstOrDefault();
            return (ChildControlPrefix + contentTypeID + fieldID.ToString()).Replace("-", "_");
        }

        private IEnumerable<SPField> GetEditableFields(string contentTypeID = "")
        {
            IEnumerable<SPField> fields = new List<SPField>();
            if (!AllFieldsAreEditable)
            {
                foreach (string strID in AllowFieldIDs)
                {
                    try
                    {
                        var field = CurrentList.Fields[new Guid(strID)];
                        if (field.Id != SPBuiltInFieldId.ContentType)
                            ((List<SPField>)fields).Add(field);
                    }
                    catch (Exception ex)
                    {
                        PriradorTraceProvider.WriteTrace(ex);
                    }
                }
            }
            else
                fields = Extensions.GetAllowedFields(CurrentList);
            if (!string.IsNullOrEmpty(contentTypeID))
            {
                var ctFields = Extensions.GetAllowedFields(CurrentList.ContentTypes[new SPContentTypeId(contentTypeID)]);
                var allFields = new List<SPField>();
                foreach (var field in fields)
                {
                    var de = ctFields.FirstOrDefault(f => f.InternalName == field.InternalName);
                    if (de != null)
                        allFields.Add(field);
                }
                fields = allFields;
            }
            return fields;
        }

        private void HidePanel(Panel pn)
        {
            Validation.ArgumentNotNull(pn, "Panel");
            pn.Style.Add("display", "none");
        }

        private void ShowPanel(Panel pn)
        {
            Validation.ArgumentNotNull(pn, "Panel");
            pn.Style.Add("display", "block");
        }

        private void ddlContentTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (Panel child in pnlControls.Controls)
            {
                if (child.ID != ddlContentTypes.SelectedValue)
                    HidePanel(child);
                else
                    ShowPanel(child);
            }
        }
    }
}
