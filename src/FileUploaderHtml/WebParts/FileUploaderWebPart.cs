/*
 * Web part that hosts the uploader user control, with its settings kept in personalization.
 * CreateChildControls runs the license check and prepares the placeholders and the control. If the
 * license passed, OnPreRender shows a configure prompt when no settings are saved, and otherwise
 * shows the uploader with those settings. A general editor part is offered in the tool pane.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using FileUploaderHtml.Helpers;
using FileUploaderHtml.Configuration;
using FileUploaderHtml.EditToolParts;
using FileUploaderHtml.ControlTemplates;
using System.Collections.Generic;


namespace FileUploaderHtml.WebParts
{
	[ToolboxItemAttribute(false)]
	public class FileUploaderWebPart : WebPart
	{
		readonly string _pathToControl = "~/_controltemplates/15/FileUploaderHtml/FileUploaderControl.ascx";

		private PlaceHolder _phLicense;
		private PlaceHolder _phFileUploader;
		private LiteralControl _lcNotConfigure;
		private FileUploaderControl _fileUploaderControl;


		/// <summary>
		/// Hidden from the property grid and saved through personalization; null means the part has
		/// not been configured.
		/// </summary>
		[WebBrowsable(false), Personalizable(true)]
		public ConfigItem GeneralConfig { get; set;}

		private bool IsNotConfigured
		{
			get
			{
				return GeneralConfig == null;
			}
		}

		private bool License { get; set; }


		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			_phLicense = new PlaceHolder();
			this.Controls.Add(_phLicense);
			License = new VLicense().CheckLicense(_phLicense);

			_phFileUploader = new PlaceHolder();
			_lcNotConfigure = new LiteralControl("<div class=\"UserGeneric\">Please open the tool panel and then configure web part.<p/></div>");
			_fileUploaderControl = Page.LoadControl(_pathToControl) as FileUploaderControl;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (License)
			{
				this.Controls.Add(_phFileUploader);
				if (IsNotConfigured)
				{
					_phFileUploader.Controls.Add(_lcNotConfigure);
				}
				else
				{
					// The config is marked as WebPart type before the control receives it,
					// together with this part's ID.
					GeneralConfig.Type = ConfigType.WebPart;
					_fileUploaderControl.GeneralConfig = GeneralConfig;
					_fileUploaderControl.ControlId = this.ID;
					_phFileUploader.Controls.Add(_fileUploaderControl);
				}
			}
		}

		public override EditorPartCollection CreateEditorParts()
		{
			var editors = new List<EditorPart>();

			// The editor's ID is the part ID plus a fixed suffix, which gives each part instance a
			// distinct editor.
			var generalSettingsEditTool = new GeneralEditToolPart(string.Concat(this.ID, "Prirador.FileUploaderHtml"), "General");
			generalSettingsEditTool.ChromeState = PartChromeState.Normal;
			editors.Add(generalSettingsEditTool);

			return new EditorPartCollection(base.CreateEditorParts(), editors);
		}
	}
}
