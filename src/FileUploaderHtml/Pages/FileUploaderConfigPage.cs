/*
 * Settings page for the uploader. It edits either web-wide settings or a single list's settings,
 * depending on whether a listId query parameter is present. OnInit localizes the labels and wires
 * the buttons. OnLoad creates a ConfigMapper keyed by the list ID, or by an empty GUID for the
 * web, and on the first request fills the form from the relevant configuration if the license
 * check passes. OK gathers the form into a new ConfigItem marked as its own settings, stores it as
 * XML and returns to the web or list settings page; Cancel only redirects.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using FileUploaderHtml.Configuration;
using FileUploaderHtml.Helpers;

namespace FileUploaderHtml.Pages
{
	public class FileUploaderConfigPage : LayoutsPageBase
	{
		protected PlaceHolder phlicense;
		protected PlaceHolder phBody;
		protected InputFormSection ifsFollowWebSettings;
		protected InputFormControl ifcFollowWebSettings;
		protected CheckBox cbFollowWebSettings;
		protected InputFormSection ifsGeneralSetting;
		protected InputFormControl ifcOverwriteFiles;
		protected CheckBox cbOverwriteFiles;
		protected InputFormControl ifcEnableOverwriteFiles;
		protected CheckBox cbEnableOverwriteFiles;
		protected InputFormControl ifcFolderPath;
		protected CheckBox cbFolderPath;
		protected InputFormControl ifcReplaceNameChars;
		protected CheckBox cbReplaceNameChars;
		protected InputFormControl ifcEnableAllProperties;
		protected CheckBox cbEnableAllProperties;
		protected InputFormSection ifsFileSize;
		protected InputFormControl ifcFileSize;
		protected TextBox txbFileSize;
		protected InputFormSection ifsAllFileSize;
		protected InputFormControl ifcAllFileSize;
		protected TextBox txbAllFileSize;
		protected InputFormSection ifsFileTypes;
		protected InputFormControl ifcFileTypes;
		protected TextBox txbFilesTypes;
		protected Button btnOk;
		protected Button btnCancel;

		/// <summary>
		/// A missing or empty listId means the page edits web-level settings.
		/// </summary>
		private bool IsWeb { get { return string.IsNullOrEmpty(ListId); } }
		private string ListId { get { return Request.QueryString["listId"]; } }
		private string ConfigKey 
		{
			get
			{
				// Web settings are stored under the string form of Guid.Empty, and list settings
				// under the raw listId text.
				return IsWeb ? Guid.Empty.ToString() : ListId;
			}
		}

		private ConfigMapper _configMapper;


		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			AddLocalization();
			AddSubscription();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e); 
			// Created on every request, postbacks included, because btnOk_Click runs after OnLoad
			// and needs the mapper.
			_configMapper = new ConfigMapper(ConfigKey, SPContext.Current.Site, SPContext.Current.Web.ID.ToString());

			// Controls are filled only on the first request, so postbacks keep the user's edits
			// from view state instead of reloading the stored values.
			if (!IsPostBack)
			{
				bool license = new VLicense().CheckLicense(phlicense);
				if (license)
				{
					MakeControl();
				}
				else
				{
					// Without a license the form body is hidden.
					phBody.Visible = false;
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// DataBind resolves any binding expressions in the page markup before rendering.
			Page.DataBind();
		}


		private void MakeControl()
		{
			var rConfig = _configMapper.GetRelevantConfig();

			if (IsWeb)
			{
				// The follow-web option is read and saved only for list settings, so its section
				// is hidden on the web page.
				ifsFollowWebSettings.Visible = false;
				ifcFollowWebSettings.Visible = false;
				cbFollowWebSettings.Visible = false;
			}

			FillControls(rConfig);
		}

		private void FillControls(ConfigItem config)
		{
			if (!IsWeb)
			{
				// The box is checked either when the stored flag is set or when the returned
				// configuration has type Parent.
				cbFollowWebSettings.Checked = config.FollowWebSetting || config.Type.Equals(ConfigType.Parent);
			}
			cbOverwriteFiles.Checked = config.OverwriteFiles;
			cbEnableOverwriteFiles.Checked = config.ShowOverwriteOption;
			cbFolderPath.Checked = config.ShowChangeFolderOption;
			cbReplaceNameChars.Checked = config.ReplaceInvalidNameChar;
			cbEnableAllProperties.Checked = config.ShowAllFilesProperties;
			txbFileSize.Text = config.FileSize.ToString();
			txbAllFileSize.Text = config.AllFilesSize.ToString();
			txbFilesTypes.Text = config.FileTypes;
		}

		private void Redirect()
		{
			if (IsWeb)
			{
				SPUtility.Redirect(SPContext.Current.Web.Url + "/_layouts/settings.aspx", SPRedirectFlags.Default, HttpContext.Current);
			}
			else
			{
				// The list ID is URL-encoded because it comes straight from the query string.
				SPUtility.Redirect(SPContext.Current.Web.Url + "/_layouts/listedit.aspx?List=" + HttpUtility.UrlEncode(ListId), SPRedirectFlags.Default, HttpContext.Current);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Redirect();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// A fresh ConfigItem is built rather than editing the loaded one, so every saved
			// setting comes from the form; for web-level settings FollowWebSetting keeps its
			// default.
			var config = new ConfigItem();

			if (!IsWeb)
			{
				config.FollowWebSetting = cbFollowWebSettings.Checked;
			}
			config.OverwriteFiles = cbOverwriteFiles.Checked;
			config.ShowOverwriteOption = cbEnableOverwriteFiles.Checked;
			config.ShowChangeFolderOption = cbFolderPath.Checked;
			config.ReplaceInvalidNameChar = cbReplaceNameChars.Checked;
			config.ShowAllFilesProperties = cbEnableAllProperties.Checked;

			int fileSize = 0;
			// Unparseable text leaves 0 and negative values are clamped to 0, so "abc" and "-5"
			// both store 0.
			int.TryParse(txbFileSize.Text, out fileSize);
			config.FileSize = fileSize < 0 ? 0 : fileSize;

			int allFileSize = 0;
			int.TryParse(txbAllFileSize.Text, out allFileSize);
			config.AllFilesSize = allFileSize < 0 ? 0 : allFileSize;

			config.FileTypes = txbFilesTypes.Text;
			// Saved settings are marked Own whatever the follow-web box says.
			config.Type = ConfigType.Own;

			var sConfig = config.ToXml();
			_configMapper.SetConfig(sConfig);

			Redirect();
		}

		private void AddSubscription()
		{
			// The handlers are attached in OnInit so they are registered before postback events
			// are raised.
			btnOk.Click += btnOk_Click;
			btnCancel.Click += btnCancel_Click;
		}

		private void AddLocalization()
		{
			ifsFollowWebSettings.Title = GetLocalizedString("UploadSettings_FollowWebSettings_Text");
			ifsFollowWebSettings.Description = GetLocalizedString("UploadSettings_lblFollowWebSettingsDescription_Text");
			cbFollowWebSettings.Text = GetLocalizedString("UploadSettings_cbFollowWebSettings_Text");

			ifsGeneralSetting.Title = GetLocalizedString("UploadSettings_GeneralSettings_Text");
			cbOverwriteFiles.Text = GetLocalizedString("UploadSettings_cbOverwrite_Text");
			cbEnableOverwriteFiles.Text = GetLocalizedString("UploadSettings_cbShowOverwriteOption_Text");
			cbFolderPath.Text = GetLocalizedString("UploadSettings_cbAllowChangeDestFolder_Text");
			cbReplaceNameChars.Text = GetLocalizedString("UploadSettings_cbReplaceInvalidChars_Text");
			cbEnableAllProperties.Text = GetLocalizedString("UploadSettings_cbShowSetAllProperties_Text");

			ifsFileSize.Title = GetLocalizedString("UploadSettings_FileSizeSettings_Text");
			ifsFileSize.Description = GetLocalizedString("UploadSettings_FileSizeSettingsDescription_Text");
			ifcFileSize.LabelText = GetLocalizedString("UploadSettings_txbFileSizeSettingsDescription_Text");

			ifsAllFileSize.Title = GetLocalizedString("UploadSettings_TotalSizeSettings_Text");
			ifsAllFileSize.Description = GetLocalizedString("UploadSettings_TotalSizeSettingsDescription_Text");
			ifcAllFileSize.LabelText = GetLocalizedString("UploadSettings_txbTotalSizeSettingsDescription_Text");

			ifsFileTypes.Title = GetLocalizedString("UploadSettings_FileTypesSettings_Text");
			ifsFileTypes.Description = GetLocalizedString("UploadSettings_FileTypesSettingsDescription_Text");
			ifcFileTypes.LabelText = GetLocalizedString("UploadSettings_txbFileTypesSettingsDescription_Text");

			btnOk.Text = GetLocalizedString("EditPropertiesPage_ButtonOK");
			btnCancel.Text = GetLocalizedString("EditPropertiesPage_ButtonCancel");
		}


		protected string GetLocalizedString(string key)
		{
			return ResourceHelper.GetLocalizedString(key);
		}
	}
}
