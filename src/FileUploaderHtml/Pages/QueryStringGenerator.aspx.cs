/*
 * Two-step page that builds a query string pre-filling field values for the list given by the
 * listId parameter. Step one shows a field picker; OK stores the chosen field ids in view state
 * and swaps in an item edit control limited to those fields. In step two, OK turns the entered
 * values into a query string through ItemFieldsValues.CreateQueryString, using the prefix
 * parameter. It then shows the result in a text box and hides the button. The active step depends
 * only on whether view state holds field ids, and the dynamic controls are rebuilt from that on
 * each request.
 */
using System;
using System.Collections.Generic;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace FileUploaderHtml.Pages
{
    public class QueryStringGenerator : LayoutsPageBase
    {

        #region Controls

        protected System.Web.UI.WebControls.Panel pnlVisibleFields;
        protected System.Web.UI.WebControls.Literal litVisibleFields;
        protected System.Web.UI.WebControls.Panel pnlFieldsData;
        protected System.Web.UI.WebControls.Literal litFieldsData;
        protected System.Web.UI.WebControls.Panel pnlQueryString;
        protected System.Web.UI.WebControls.Literal litQueryStringResult;
        protected System.Web.UI.WebControls.TextBox txbQueryString;
        protected System.Web.UI.WebControls.Button btnOK;

        #endregion

        #region Constants

        private readonly string ListIdQueryStringName = "listId";
        private readonly string PrefixQueryStringName = "prefix";
        private readonly string FieldsPickerID = "FieldsPickerID";
        private readonly string ItemEditID = "ItemEditID";

        #endregion

        #region Properties

        /// <summary>
        /// Null until step one completes; a non-null value selects step two.
        /// </summary>
        private List<string> FieldIds { get { return ViewState["PriradorFieldIds"] as List<string>; } set { ViewState["PriradorFieldIds"] = value; } }
        private string Prefix { get { return Request.QueryString[PrefixQueryStringName]; } }
        /// <summary>
        /// Read from the query string on each access. A missing listId throws through Validation,
        /// and a malformed value makes the Guid constructor throw FormatException.
        /// </summary>
        private SPList List
        {
            get
            {
                string listIDRaw = Request.QueryString[ListIdQueryStringName];
                Helpers.Validation.ArgumentNotNullOrEmpty(listIDRaw, "ListID");

                Guid listID = new Guid(listIDRaw);
                return SPContext.Current.Web.Lists[listID];
            }
        }
        private bool HasDataForCreatingURL { get { return pnlFieldsData.Visible; } }
        #endregion

        #region Control Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            AddLocalization();
            AddSubscription();
        }
        /// <summary>
        /// Recreates the dynamic control for the current step, so FindControl in btnOK_Click finds
        /// it with its posted values.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (FieldIds == null)
            {
                AddFieldsPicker();
                return;
            }
            AddFieldDataPicker(FieldIds);
        }

        private void AddFieldsPicker()
        {
            // Each step method sets all three panels, so only one step is visible at a time.
            pnlFieldsData.Visible = false;
            pnlQueryString.Visible = false;
            pnlVisibleFields.Visible = true;

            var ctrl = Page.LoadControl(Helpers.Constants.FieldPickerControlPath) as ControlTemplates.FieldsPicker;
            ctrl.List = List;
            ctrl.ForQueryString = true;
            ctrl.ID = FieldsPickerID;
            ctrl.AllowSetFieldData = false;

            pnlVisibleFields.Controls.Add(ctrl);
        }
        private void AddFieldDataPicker(List<string> fieldsIDs)
        {
            pnlFieldsData.Visible = true;
            pnlQueryString.Visible = false;
            pnlVisibleFields.Visible = false;

            var ctrl = Page.LoadControl(Helpers.Constants.ItemEditControlPath) as ControlTemplates.EditItemControl;
            ctrl.ID = ItemEditID;
            ctrl.CurrentList = List;
            ctrl.AllowFieldIDs = fieldsIDs;
            // The editor starts without a preset value.
            ctrl.Value = null;

            pnlFieldsData.Controls.Add(ctrl);
        }

        private void AddQueryStringTextBox(string queryString)
        {
            pnlFieldsData.Visible = false;
            pnlQueryString.Visible = true;
            pnlVisibleFields.Visible = false;
            // Hiding OK ends the flow, since no further step follows the result.
            btnOK.Visible = false;

            txbQueryString.Text = queryString;
        }
        #endregion


        private void btnOK_Click(object sender, EventArgs e)
        {
            if (FieldIds == null)
            {

                var ctrl = pnlVisibleFields.FindControl(FieldsPickerID) as ControlTemplates.FieldsPicker;
                // With no fields selected, the page stays on step one.
                if (ctrl.Values.Count > 0)
                {
                    // Storing the ids in view state makes the next request's CreateChildControls
                    // build step two.
                    FieldIds = ctrl.Values;
                    AddFieldDataPicker(FieldIds);
                }
            }
            else
            {
                var ctrl = pnlFieldsData.FindControl(ItemEditID) as ControlTemplates.EditItemControl;
                // If the prefix parameter is absent, keys get no prefix. The result starts with
                // "?", e.g. "?p_Title=A%20B&...".
                string queryString = "?" + ctrl.Value.CreateQueryString(Prefix);
                AddQueryStringTextBox(queryString);
            }
        }
        #region Localization methods

        private void AddSubscription()
        {
            btnOK.Click += new EventHandler(btnOK_Click);
        }

        private void AddLocalization()
        {
            litVisibleFields.Text = Helpers.ResourceHelper.GetLocalizedString("UploadSettings_AllowedFields_Text");
            litFieldsData.Text = Helpers.ResourceHelper.GetLocalizedString("CreateQueryString_FieldData");
            litQueryStringResult.Text = Helpers.ResourceHelper.GetLocalizedString("CreateQueryString_Result");
            btnOK.Text = Helpers.ResourceHelper.GetLocalizedString("CreateQueryString_BtnOK");
        }

        #endregion
    }
}
