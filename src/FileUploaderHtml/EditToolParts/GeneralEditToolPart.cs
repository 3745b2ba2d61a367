/*
 * Hosts GeneralEditToolPartControl as the general settings section of FileUploaderWebPart.
 * SyncChanges hands the web part's GeneralConfig to the control. ApplyChanges has the control
 * update that configuration from the form and writes it back to the web part.
 */
using FileUploaderHtml.ControlTemplates.EditToolParts;
using FileUploaderHtml.Helpers;
using FileUploaderHtml.WebParts;
using Microsoft.SharePoint;
using System.Web.UI.WebControls.WebParts;

namespace FileUploaderHtml.EditToolParts
{
    class GeneralEditToolPart : BaseEditToolPart
    {
        private const string pathToControl = "~/_controltemplates/15/FileUploaderHtml/EditToolParts/GeneralEditToolPartControl.ascx";
        private GeneralEditToolPartControl control;

        public GeneralEditToolPart(string partID, string title)
            : base(partID, title)
        { }

        /// <summary>
        /// The control has to be added to ControlPanel before base.CreateChildControls wraps the
        /// panel; otherwise it would not be rendered.
        /// </summary>
        protected override void CreateChildControls()
        {
            control = this.Page.LoadControl(pathToControl) as GeneralEditToolPartControl;
            ControlPanel.Controls.Add(control);
            base.CreateChildControls();
        }

        public override bool ApplyChanges()
        {
            var parentWebPart = WebPartToEdit as FileUploaderWebPart;
            // A part that is not a FileUploaderWebPart gets no changes and reports failure.
            if (parentWebPart == null)
                return false;

            if (control.Update())
            {
                parentWebPart.GeneralConfig = control.Config;
                return true;
            }
            return false;
        }

        public override void SyncChanges()
        {
            // Makes sure the control exists before Config is assigned. The assigned reference can
            // be null, and the control then shows defaults.
            EnsureChildControls();
            var parentWebPart = WebPartToEdit as FileUploaderWebPart;
            if (parentWebPart == null)
                return;

            control.Config = parentWebPart.GeneralConfig;
        }
    }
}
