namespace FileUploaderHtml.ControlTemplates
{
    public partial class EditItemControl
    {
        protected global::System.Web.UI.WebControls.Panel pnlContentTypes;

        protected global::System.Web.UI.WebControls.DropDownList ddlContentTypes;

        protected global::System.Web.UI.WebControls.Panel pnlControls;
    }
}
