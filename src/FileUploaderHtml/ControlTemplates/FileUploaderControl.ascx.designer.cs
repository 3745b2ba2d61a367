namespace FileUploaderHtml.ControlTemplates
{
    public partial class FileUploaderControl
    {
        protected global::Microsoft.SharePoint.WebControls.CssRegistration CssRegistration1;
        protected global::Microsoft.SharePoint.WebControls.ScriptLink ScriptLink1;
        protected global::Microsoft.SharePoint.WebControls.ScriptLink ScriptLink2;
    }
}
