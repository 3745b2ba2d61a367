/*
 * A web user control that exposes a settable configuration item and hands pre-rendering to the
 * base control.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FileUploaderHtml.Configuration;

namespace FileUploaderHtml.ControlTemplates
{
    public class UploaderCtrl : UserControl
    {
        public ConfigItem GeneralConfig { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        protected override void OnPreRender(EventArgs e)
        {
            // Calling the base raises the PreRender event for any subscribers.
            base.OnPreRender(e);
        }
    }
}
