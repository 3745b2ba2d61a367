/*
 * Lets a user choose some of a list's fields with two client-side select boxes, and optionally
 * enter predefined values for them in a modal dialog. OnPreRender splits the list's editable
 * fields into "source" and "selected" by the IDs that the Values setter stored. It then registers
 * a generated script module that moves options between the boxes. Each move rewrites the hidden
 * field vfd_hfFields as comma-joined field IDs, which the Values getter parses on postback.
 * Predefined values travel as ItemFieldsValues JSON in vud_hfPredefined, written back by the
 * dialog's callback and read through FieldsData. List and Values must be set before OnPreRender
 * for the boxes to be filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FileUploaderHtml.DataProviders;
using FileUploaderHtml.Helpers;
using FileUploaderHtml.Model;
using Microsoft.SharePoint;

namespace FileUploaderHtml.ControlTemplates
{
    public partial class FieldsPicker : UserControl
    {
        /// <summary>
        /// The generated script finds the two select boxes and the add and remove buttons by these
        /// prefixes joined to this control's ClientID.
        /// </summary>
        private const string SourcePrefix = "vfd_source";
        private const string SelectedPrefix = "vfd_selected";
        private const string AddPrefix = "vfd_add";
        private const string RemovePrefix = "vfd_remove";

        /// <summary>
        /// Only the Values setter changes this. OnPreRender reads it to decide which fields start
        /// in the selected box; the getter ignores it and reads the hidden field.
        /// </summary>
        private List<string> _values = new List<string>();

        internal SPList List { get; set; }

        /// <summary>
        /// The getter parses the hidden field, so it reflects what the client script last saved.
        /// For example, "a,,b" yields [a, b], and an empty field yields an empty list.
        /// </summary>
        internal List<string> Values
        {
            get
            {
                var values = new List<string>();
                if (!string.IsNullOrEmpty(vfd_hfFields.Value))
                {
                    var array = vfd_hfFields.Value.Split(',');
                    if (array.Length > 0)
                    {
                        foreach (string id in array)
                        {
                            if (!string.IsNullOrEmpty(id))
                                values.Add(id);
                        }
                    }
                }
                return values;
            }
            set
            {
                // A null assignment is ignored, so both the stored list and the hidden field keep
                // their previous contents.
                if (value != null)
                {
                    _values = value;
                    vfd_hfFields.Value = string.Join(",", _values);
                }
            }
        }
        
        /// <summary>
        /// Round-trips through JSON in the hidden field: an empty field reads as null, and
        /// assigning null clears it.
        /// </summary>
        internal ItemFieldsValues FieldsData
        {
            get
            {
                ItemFieldsValues retval = null;
                var data = vud_hfPredefined.Value;
                if (!string.IsNullOrEmpty(data))
                    retval = ItemFieldsValues.FromJson(data);
                return retval;
            }
            set
            {
                vud_hfPredefined.Value = value == null ? null : value.ToJson();
            }
        }

        internal bool AllowSetFieldData { get; set; }

        internal bool ForQueryString { get; set; }

        /// <summary>
        /// The link's client click calls predefClick on this control's script module and returns
        /// false, so no postback happens. The module name strips dots from ClientID exactly as
        /// GenerateScript does, and the two must match.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            lbPredefineLink.Text = ResourceHelper.GetLocalizedString("FieldsPicker.PredefineLink_Text");
            lbPredefineLink.Visible = AllowSetFieldData;
            if (lbPredefineLink.Visible)
                lbPredefineLink.OnClientClick = string.Format("VFDFS_{0}.predefClick(); return false;", ClientID.Replace(".", ""));

            base.OnPreRender(e);

            // Without a List, no script is registered and the select boxes stay empty.
            if (List != null)
            {
                IEnumerable<SPField> fields = FieldControlsProvider.GetEditableFields(List);
                // For query-string use, taxonomy fields and multi-line note fields are left out.
                if (ForQueryString)
                    fields = fields.Where(f => !Extensions.IsTaxonomyField(f) && f.Type!=SPFieldType.Note);

                var itemsList = new List<ListItem>();
                var selectedList = new List<ListItem>();

                foreach (SPField field in fields)
                {
                    // The match is on the GUID's default string form, so stored IDs must use that
                    // same format or the field lands in the source box.
                    if (_values.Contains(field.Id.ToString()))
                        selectedList.Add(new ListItem(field.Title, field.Id.ToString()));
                    else
                        itemsList.Add(new ListItem(field.Title, field.Id.ToString()));
                }

                var script = GenerateScript(itemsList, selectedList);
                var cs = Page.ClientScript;
                // The block is keyed by page type and ClientID, so a second render of the same
                // control does not register the script twice.
                if (!cs.IsClientScriptBlockRegistered(this.Page.GetType(), ClientID))
                {
                    cs.RegisterClientScriptBlock(this.Page.GetType(), this.ClientID, script, true);
                }
            }
        }

        /// <summary>
        /// Builds a self-invoking JavaScript module named VFDFS_ followed by the ClientID without
        /// dots. The module returns its pub object, so other script, such as the predefine link,
        /// can call its functions.
        /// </summary>
        private string GenerateScript(List<ListItem> fields, List<ListItem> selectedFields)
        {
            var sb = new StringBuilder();
            //Creating module VFDFS containing control script
            sb.Append(string.Format("var VFDFS_{0} = (function () {{", ClientID.Replace(".", "")));
            sb.Append("var pub = {};");
            //Default properties
            sb.Append("pub.source =null;");
            sb.Append("pub.selected = null;");
            sb.Append("pub.addBtn = null;");
            sb.Append("pub.removeBtn = null;");
            sb.Append("pub.predefLink = null;");

            //Functions
            sb.Append("pub.addClick = function () {");
            // Moves the highlighted source option into the selected box, enables Remove, disables
            // Add once the source box is empty, and saves.
            sb.Append("var element = pub.removeElementFromSelect(pub.source);");
            sb.Append("if (element !== null) {");
            sb.Append("pub.addElementToSelect(pub.selected,element);");
            sb.Append("}");
            sb.Append("pub.removeBtn.disabled = false;");
            sb.Append("if (pub.source.options.length === 0) {");
            sb.Append("pub.addBtn.disabled = true;");
            sb.Append("}");
            sb.Append("pub.saveSelected();");
            sb.Append("};");

            sb.Append("pub.removeClick = function () {");
            sb.Append("var element = pub.removeElementFromSelect(pub.selected);");
            sb.Append("if (element !== null) {");
            sb.Append("pub.addElementToSelect(pub.source, element);");
            sb.Append("}");
            sb.Append("pub.addBtn.disabled = false;");
            sb.Append("if (pub.selected.options.length === 0) {");
            sb.Append("pub.removeBtn.disabled = true;");
            sb.Append("}");
            sb.Append("pub.saveSelected();");
            sb.Append("};");

            sb.Append("pub.addElementToSelect = function(select, element){");
            sb.Append("var option = document.createElement('option');");
            sb.Append("option.value = element.value;");
            sb.Append("option.innerHTML = element.text;");
            sb.Append("select.appendChild(option);");
            sb.Append("};");

            // Returns null when nothing is highlighted. It falls back to removeNode in browsers
            // whose options lack remove().
            sb.Append("pub.removeElementFromSelect = function(select){");
            sb.Append("var retval = null;");
            sb.Append("if (select.selectedIndex !== -1) {");
            sb.Append("var optionToRemove = select.options[select.selectedIndex];");
            sb.Append("retval = {");
            sb.Append("text: optionToRemove.text,");
            sb.Append("value: optionToRemove.value");
            sb.Append("};");
            sb.Append("if(optionToRemove.remove) {");
            sb.Append("optionToRemove.remove();");
            sb.Append("} else {");
            sb.Append("optionToRemove.removeNode();");
            sb.Append("}");
            sb.Append("}");
            sb.Append("return retval;");
            sb.Append("};");

            // join() with no argument separates with commas, which is the separator the Values
            // getter splits on.
            sb.Append("pub.saveSelected = function () {");
            sb.Append("var values = [], l = pub.selected.options.length;");
            sb.Append("for (var i = 0; i < l; i++) {");
            sb.Append("values.push(pub.selected.options[i].value);");
            sb.Append("}");
            sb.Append(string.Format("document.getElementById('{0}').value = values.join();", vfd_hfFields.ClientID));
            sb.Append("};");

            sb.Append("pub.predefClick = function () {");
            // Waits for sp.js so that SP.UI.ModalDialog exists before the dialog is opened.
            sb.Append(" ExecuteOrDelayUntilScriptLoaded(function () {");
            sb.Append(string.Format("var fields = document.getElementById('{0}').value;", vfd_hfFields.ClientID));
            sb.Append(string.Format("var itemData = document.getElementById('{0}').value;", vud_hfPredefined.ClientID));
            sb.Append("var options = {");
            sb.Append(string.Format("title: '{0}',", ResourceHelper.GetLocalizedString("FieldsPicker.PredefineLink_Text")));
            // The dialog page receives the list ID and the current comma-joined field IDs in its
            // query string, with Predefine=1.
            sb.Append(string.Format("url: '{0}/_layouts/15/FileUploaderHtml/Pages/ItemEditPage.aspx?Predefine=1&listId={1}&fields=' + fields,", SPContext.Current.Web.Url, List.ID.ToString()));
            // An empty hidden value is passed through unchanged; otherwise the stored JSON is
            // parsed into an object for the dialog.
            sb.Append(string.Format("args: !itemData || itemData === ''? itemData : JSON.parse(itemData),", vud_hfPredefined.ClientID));
            sb.Append("dialogReturnValueCallback: function(result, itemData)");
            sb.Append("{");
            // Only an OK result (1) with returned data overwrites the stored predefined values.
            sb.Append("if(result === 1 && itemData && itemData !== null)");
            sb.Append(string.Format("document.getElementById('{0}').value = JSON.stringify(itemData);", vud_hfPredefined.ClientID));
            sb.Append("}");
            sb.Append("};");
            sb.Append("SP.UI.ModalDialog.showModalDialog(options);");
            sb.Append("}, 'sp.js');");
            sb.Append("return false;");
            sb.Append("};");
            
            // The script block runs before the elements exist, so element lookup and filling wait
            // for DOMContentLoaded.
            sb.Append("document.addEventListener('DOMContentLoaded', function () {");
            sb.Append(string.Format("pub.source = document.getElementById('{0}');", SourcePrefix + ClientID));
            sb.Append(string.Format("pub.selected = document.getElementById('{0}');", SelectedPrefix + ClientID));
            sb.Append(string.Format("pub.removeBtn = document.getElementById('{0}');", RemovePrefix + ClientID));
            sb.Append(string.Format("pub.addBtn = document.getElementById('{0}');", AddPrefix + ClientID));
            // Add starts disabled when no fields are left to pick; Remove follows the same rule
            // for the selected box.
            sb.Append(string.Format("pub.addBtn.disabled = {0};", (fields.Count == 0).ToString().ToLower()));
            //Fill source select
            foreach (ListItem li in fields)
            {
                // Option values are field GUID strings; only the titles are JavaScript-encoded.
                sb.Append(string.Format("pub.addElementToSelect(pub.source, {{ value: '{0}', text: '{1}' }});", li.Value, HttpUtility.JavaScriptStringEncode(li.Text)));
            }

            sb.Append(string.Format("pub.removeBtn.disabled = {0};", (selectedFields.Count == 0).ToString().ToLower()));
            //Fill selected select
            foreach (ListItem li in selectedFields)
            {
                sb.Append(string.Format("pub.addElementToSelect(pub.selected, {{ value: '{0}', text: '{1}' }});", li.Value, HttpUtility.JavaScriptStringEncode(li.Text)));
            }
            //attach event listeners
            sb.Append("pub.addBtn.addEventListener('click', pub.addClick);");
            sb.Append("pub.removeBtn.addEventListener('click', pub.removeClick);");
            sb.Append("pub.removeBtn.addEventListener('click', pub.removeClick);");
            sb.Append("});");

            sb.Append("return pub;");
            // The module function runs immediately, so VFDFS_… holds pub as soon as the block
            // executes.
            sb.Append("}());");

            return sb.ToString();
        }
        
    }
}
