/*
 * Base for the web part's settings sections. A subclass puts its content into ControlPanel, and
 * CreateChildControls wraps that panel in SharePoint's TPPanel, built by reflection, inside an
 * UpdatePanel. The base part's chrome is switched off so that only TPPanel's frame shows.
 */
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.HtmlControls;
using System.Reflection;

namespace FileUploaderHtml.EditToolParts
{
    public abstract class BaseEditToolPart : EditorPart
    {
        /// <summary>
        /// Minimized by default. TPPanel's third constructor argument is true only when the part's
        /// ChromeState equals this value.
        /// </summary>
        private PartChromeState _collapseState = PartChromeState.Minimized;
        public PartChromeState CollapseState
        {
            get { return _collapseState; }
            set { _collapseState = value; }
        }

        public Panel ControlPanel = new Panel();
        private Panel propertyPanel;

        public BaseEditToolPart(string partID, string title)
        {
            this.ID = partID;
            this.Title = title;
            // Gives the content panel the tool part's client id as its HTML id.
            ControlPanel.Attributes["id"] = this.ClientID;
            ControlPanel.Style.Add("padding", "1px");
            this.ChromeType = PartChromeType.None;
        }

        /// <summary>
        /// The assembly is loaded by its full name when each part is built. TPPanel is created
        /// through reflection with public instance binding.
        /// </summary>
        private Assembly spAssembly = Assembly.Load("Microsoft.SharePoint, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
        private BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            propertyPanel = (Panel)spAssembly.CreateInstance("Microsoft.SharePoint.WebPartPages.TPPanel",
                                            false,
                                            bindingFlags,
                                            null,
                                            new object[] { this.Title, ControlPanel, (this.ChromeState == CollapseState) },
                                            null,
                                            null);

            // Everything the base class added is removed, so only the UpdatePanel stays as a
            // child. Content must already be in ControlPanel before this runs.
            Controls.Clear();
            UpdatePanel updatePanel = new UpdatePanel();
            updatePanel.ID = "updPanelBase";
            updatePanel.ContentTemplateContainer.Controls.Add(propertyPanel);
            Controls.Add(updatePanel);
        }
    }
}
