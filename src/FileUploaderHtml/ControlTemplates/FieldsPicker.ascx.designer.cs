namespace FileUploaderHtml.ControlTemplates
{
    public partial class FieldsPicker
    {
        protected global::System.Web.UI.WebControls.LinkButton lbPredefineLink;

        protected global::System.Web.UI.WebControls.HiddenField vfd_hfFields;

        protected global::System.Web.UI.WebControls.HiddenField vud_hfPredefined;
    }
}
