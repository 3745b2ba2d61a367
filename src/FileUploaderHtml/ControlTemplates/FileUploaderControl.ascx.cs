/*
 * Renders the uploader for one web part instance. It takes the settings from GeneralConfig and an
 * id from ControlId, both set by its host. The markup calls its protected helpers through
 * data-binding expressions, which the page-wide DataBind in PreRender evaluates.
 */
using FileUploaderHtml.Configuration;
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;
using System;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.UI;

namespace FileUploaderHtml.ControlTemplates
{
    public partial class FileUploaderControl : UserControl
    {
        public Configuration.ConfigItem GeneralConfig { get; set; }
        public string ControlId { get; set; }

        #region events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Needed so the markup's binding expressions, such as the settings message, are
            // evaluated before rendering.
            this.Page.DataBind();
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Picks the localized message that says where the settings come from. Parent inserts the
        /// current web's title into the format string, Own and WebPart use fixed texts, and any
        /// other type falls back to the default message. GeneralConfig must be set, because a null
        /// reference throws here.
        /// </summary>
        protected string GetMessageAboutTypeOfSettings()
        {
            StringBuilder text = new StringBuilder();
            if (GeneralConfig.Type == ConfigType.Parent)
                text.Append(string.Format(GetLocalizedString("MainPage_ConfigInfo_WebConfiguration"), SPContext.Current.Web.Title));
            else if (GeneralConfig.Type == ConfigType.Own)
                text.Append(GetLocalizedString("MainPage_ConfigInfo_ListConfiguration"));
            else if (GeneralConfig.Type == ConfigType.WebPart)
                text.Append(GetLocalizedString("MainPage_ConfigInfo_WebPartConfiguration"));
            else
                text.Append(GetLocalizedString("MainPage_ConfigInfo_DefaultConfiguration"));

            return text.ToString();
        }

        protected string GetLocalizedString(string key)
        {
            return ResourceHelper.GetLocalizedString(key);
        }

        #endregion
    }
}
