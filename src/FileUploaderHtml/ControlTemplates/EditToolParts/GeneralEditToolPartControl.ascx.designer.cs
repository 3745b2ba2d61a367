namespace FileUploaderHtml.ControlTemplates.EditToolParts
{
    public partial class GeneralEditToolPartControl
    {
        protected global::System.Web.UI.WebControls.Literal literalLists;
        protected global::System.Web.UI.WebControls.DropDownList ddlLists;
        protected global::System.Web.UI.WebControls.Literal literalFolder;
        protected global::System.Web.UI.WebControls.TextBox txbFolder;
        protected global::System.Web.UI.WebControls.CheckBox cbOverwrite;
        protected global::System.Web.UI.WebControls.CheckBox cbShowOverwrite;
        protected global::System.Web.UI.WebControls.CheckBox cbShowFolder;
        protected global::System.Web.UI.WebControls.CheckBox cbReplaceChar;
        protected global::System.Web.UI.WebControls.CheckBox cbShowAllProperties;
        protected global::System.Web.UI.WebControls.Literal literalFileSize;
        protected global::System.Web.UI.WebControls.TextBox txbFileSize;
        protected global::System.Web.UI.WebControls.Literal literalAllFileSize;
        protected global::System.Web.UI.WebControls.TextBox txbAllFileSize;
        protected global::System.Web.UI.WebControls.Literal literalFileTypes;
        protected global::System.Web.UI.WebControls.TextBox txbFileTypes;
        protected global::Microsoft.SharePoint.WebControls.ScriptLink priradorEditToolParts;
    }
}
