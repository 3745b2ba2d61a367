/*
 * Application page for editing the list of power users with a people picker. On the first request,
 * the picker is filled with the keys returned by PermissionsManager.GetPowerUsers. OK collects the
 * keys of the picker's resolved entries and passes them to GrantAccess. Both OK and Cancel then
 * redirect to the current web's default.aspx. Button texts and section labels are localized, and
 * click handlers attached, in OnInit on every request.
 */
using System;
using System.Collections.Generic;
using FileUploaderHtml.Configuration;
using FileUploaderHtml.Helpers;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;

namespace FileUploaderHtml.Layouts.FileUploaderHtml.Pages
{
    public class FileUploaderUsers : LayoutsPageBase
    {

        #region Controls

        protected System.Web.UI.WebControls.PlaceHolder phlicense;
        protected System.Web.UI.WebControls.PlaceHolder phBody;
        protected InputFormSection ifsAdmins;
        protected InputFormControl ifcAdmins;
        protected ClientPeoplePicker upUserPicker;

        protected System.Web.UI.WebControls.Button btnOk;
        protected System.Web.UI.WebControls.Button btnCancel;
        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Localization and event wiring run on every request, postbacks included, because the
            // page object is rebuilt each time and the handlers must be attached before postback
            // events are raised.
            AddLocalization();
            AddSubscription();
            // Binding only on the first request stops a postback from adding the stored users
            // again on top of what was entered in the picker.
            if (!IsPostBack)
            {
                BindControls();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Evaluates the page's data-binding expressions just before rendering.
            Page.DataBind();
        }
        #endregion


        #region Main Methods
        private void BindControls()
        {

            PermissionsManager m = new PermissionsManager();
            IEnumerable<string> users = m.GetPowerUsers();
            List<PickerEntity> ents = new List<PickerEntity>();
            foreach (string u in users)
            {
                // Each stored user becomes an entity holding only its key.
                PickerEntity pe = new PickerEntity() { Key = u };
                ents.Add(pe);
            }
            upUserPicker.AddEntities(ents);

        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Redirect();
        }

        /// <summary>
        /// Handles the Click event of the btnOk control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Only resolved entries are read, so text the picker could not resolve is not passed
            // on.
            var users = upUserPicker.ResolvedEntities;
            List<string> ents = new List<string>();
            foreach (PickerEntity p in users)
            {
                ents.Add(p.Key);
            }

            PermissionsManager m = new PermissionsManager();
            // All keys go to GrantAccess in one call. If GrantAccess throws, the redirect below is
            // skipped.
            m.GrantAccess(ents);

            Redirect();
        }

        private void AddSubscription()
        {
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnOk.Click += new EventHandler(btnOk_Click);
        }


        private void AddLocalization()
        {
            btnOk.Text = GetLocalizedString("EditPropertiesPage_ButtonOK");
            btnCancel.Text = GetLocalizedString("EditPropertiesPage_ButtonCancel");
            ifsAdmins.Title = GetLocalizedString("UploaderSettings_Permissions.UsersTitle");
            ifsAdmins.Description = GetLocalizedString("UploaderSettings_Permissions.UsersDescription");

        }

        /// <summary>
        /// Gets the localized string from HtmlUploader resource file.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        protected string GetLocalizedString(string key)
        {
            return ResourceHelper.GetLocalizedString(key);
        }

        private void Redirect()
        {
            SPUtility.Redirect(SPContext.Current.Web.Url + "/default.aspx", SPRedirectFlags.Default, System.Web.HttpContext.Current);

        }


        #endregion

    }
}
