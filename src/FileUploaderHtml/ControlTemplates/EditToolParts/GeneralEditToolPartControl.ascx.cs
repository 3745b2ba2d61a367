/*
 * Edits the general upload settings: a library drop-down, folder path, overwrite and display
 * options, size limits and file types. Init sets the localized labels and builds a data provider
 * over the current web. Load fills the form from Config, or from a fresh ConfigItem when Config is
 * null. Update writes the form back into Config and creates it first if needed. The owning tool
 * part sets Config before the form is bound and reads it back after Update.
 */
using FileUploaderHtml.Configuration;
using FileUploaderHtml.DataProviders;
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Management;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace FileUploaderHtml.ControlTemplates.EditToolParts
{
    public partial class GeneralEditToolPartControl : UserControl
    {
        /// <summary>
        /// Declared but not read or filled in this class; labels go through GetLocalizedString.
        /// </summary>
        protected Dictionary<string, string> _resources;
        internal ConfigItem Config { get; set; }

        private WebDataProvider _webDataProvider;

        #region events
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The method body is empty, so this call currently does nothing.
            AddSubscriptions();
            AddLocalizations();

            // Must be created here, before OnLoad, because BindListsDdl reads libraries through
            // it.
            _webDataProvider = new WebDataProvider(SPContext.Current.Web);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Binding runs only while the drop-down is empty. Once filled it keeps its items
            // across postbacks, so the user's entries are not replaced by the stored Config. A web
            // with no visible libraries leaves the list empty, so binding repeats on every load.
            if (ddlLists.Items.Count == 0)
                BindControls();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs data-binding expressions across the whole page, including this control's
            // markup.
            this.Page.DataBind();
        }
        #endregion

        void AddSubscriptions()
        {
        }

        void AddLocalizations()
        {
            literalLists.Text = GetLocalizedString("UploadWebPartSettings_ListSettingTitle_Text");
            literalFolder.Text = GetLocalizedString("UploadWebPartSettings_FolderSettingTitle_Text");
            cbOverwrite.Text = GetLocalizedString("UploadSettings_cbOverwrite_Text");
            cbShowOverwrite.Text = GetLocalizedString("UploadSettings_cbShowOverwriteOption_Text");
            cbShowFolder.Text = GetLocalizedString("UploadSettings_cbAllowChangeDestFolder_Text");
            cbReplaceChar.Text = GetLocalizedString("UploadSettings_cbReplaceInvalidChars_Text");
            cbShowAllProperties.Text = GetLocalizedString("UploadSettings_cbShowSetAllProperties_Text");
            literalFileSize.Text = GetLocalizedString("UploadSettings_txbFileSizeSettingsDescription_Text");
            literalAllFileSize.Text = GetLocalizedString("UploadSettings_txbTotalSizeSettingsDescription_Text");
            literalFileTypes.Text = GetLocalizedString("UploadSettings_txbFileTypesSettingsDescription_Text");
        }

        #region helper methods

        protected string GetLocalizedString(string key)
        {
            return ResourceHelper.GetLocalizedString(key);
        }

        /// <summary>
        /// With no Config, the drop-down has no preselected library and the form shows ConfigItem's
        /// defaults.
        /// </summary>
        private void BindControls()
        {
            if (Config == null)
            {
                BindListsDdl(string.Empty);
                BindControls(new ConfigItem());
            }
            else
            {
                BindListsDdl(Config.ListId);
                BindControls(Config);
            }
        }

        private void BindControls(ConfigItem config)
        {
            txbFolder.Text = config.FolderPath;
            cbOverwrite.Checked = config.OverwriteFiles;
            cbShowOverwrite.Checked = config.ShowOverwriteOption;
            cbShowFolder.Checked = config.ShowChangeFolderOption;
            cbReplaceChar.Checked = config.ReplaceInvalidNameChar;
            cbShowAllProperties.Checked = config.ShowAllFilesProperties;
            txbFileSize.Text = config.FileSize.ToString();
            txbAllFileSize.Text = config.AllFilesSize.ToString();
            txbFileTypes.Text = config.FileTypes;
        }

        /// <summary>
        /// Lists visible document libraries by title, each using its ID as the value. A value that
        /// matches no item leaves the drop-down's default selection in place.
        /// </summary>
        private void BindListsDdl(string value)
        {
            ddlLists.Items.Clear();

            ddlLists.DataSource = _webDataProvider.GetLibs();
            ddlLists.DataTextField = "Title";
            ddlLists.DataValueField = "ID";
            ddlLists.DataBind();

            if (!string.IsNullOrEmpty(value))
            {
                var selectedItem = ddlLists.Items.FindByValue(value);
                if (selectedItem != null)
                {
                    ddlLists.ClearSelection();
                    // Selected through SelectedValue, which the page's later DataBind keeps.
                    ddlLists.SelectedValue = selectedItem.Value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Nothing here sets res to false, so the method returns true and ApplyChanges always
        /// copies Config to the web part.
        /// </summary>
        internal bool Update()
        {
            bool res = true;

            if (Config == null)
            {
                Config = new ConfigItem();
            }

            // Holds the selected library's ID text, or an empty string when the drop-down has no
            // items.
            Config.ListId = ddlLists.SelectedValue;
            Config.FolderPath = txbFolder.Text;
            Config.OverwriteFiles = cbOverwrite.Checked;
            Config.ShowOverwriteOption = cbShowOverwrite.Checked;
            Config.ShowChangeFolderOption = cbShowFolder.Checked;
            Config.ReplaceInvalidNameChar = cbReplaceChar.Checked;
            Config.ShowAllFilesProperties = cbShowAllProperties.Checked;

            // TryParse sets the value to 0 when the text is not a whole number, so "10 MB" or an
            // empty box stores 0.
            int fs = 0; int.TryParse(txbFileSize.Text, out fs);
            Config.FileSize = fs;
            int allfs = 0; int.TryParse(txbAllFileSize.Text, out allfs);
            Config.AllFilesSize = allfs;
            Config.FileTypes = txbFileTypes.Text;

            return res;
        }
    }
}
