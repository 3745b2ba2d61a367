// Part of the SharePoint 2013 stand-in: the layouts page base, registrations, form sections,
// the people picker and the field controls, each rendered as plain ASP.NET controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid = 0, Display = 1, Edit = 2, New = 3 }

    /// <summary>
    /// Empty here, whereas SharePoint's LayoutsPageBase adds members such as Web and Site.
    /// </summary>
    public class LayoutsPageBase : Page
    {
    }

    public class CssRegistration : Control
    {
        public string Name { get; set; }

        /// <summary>Adds a stylesheet link for url to the page head, or in place when the page has none.</summary>
        public static void Register(Control owner, string url)
        {
            var link = new HtmlLink { Href = url };
            link.Attributes["rel"] = "stylesheet";
            link.Attributes["type"] = "text/css";
            if (owner.Page != null && owner.Page.Header != null) owner.Page.Header.Controls.Add(link);
            else owner.Controls.Add(link);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\" />", ResolveUrl(Name));
        }
    }

    public class ScriptLink : Control
    {
        public string Name { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<script type=\"text/javascript\" src=\"{0}\"></script>", Name.StartsWith("/") || Name.StartsWith("~") ? ResolveUrl(Name) : "/_layouts/15/" + Name);
        }
    }

    public class InputFormTextBox : TextBox
    {
        public bool RichText { get; set; }
        /// <summary>
        /// RichText and RichTextMode are only stored here, and the control renders as a plain
        /// TextBox, not as SharePoint's rich text editor.
        /// </summary>
        public SPRichTextMode RichTextMode { get; set; }
    }

    public class InputFormSection : Panel
    {
        public string Title { get; set; }
        public string Description { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<h3 class=\"ms-standardheader\">{0}</h3><div class=\"ms-descriptiontext\">{1}</div>", Title, Description);
            base.RenderContents(writer);
        }
    }

    public class InputFormControl : Panel
    {
        public string LabelText { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<label>{0}</label>", LabelText);
            base.RenderContents(writer);
        }
    }

    public class PickerEntity
    {
        public string Key { get; set; }
    }

    /// <summary>A people picker as a text box of logins separated by ';'.</summary>
    public class ClientPeoplePicker : TextBox
    {
        public void AddEntities(IList entities)
        {
            Text = string.Join(";", ResolvedEntities.Cast<PickerEntity>().Concat(entities.Cast<PickerEntity>()).Select(e => e.Key));
        }

        public ArrayList ResolvedEntities
        {
            get
            {
                return new ArrayList(Text.Split(';').Select(k => k.Trim()).Where(k => k.Length > 0)
                    .Select(k => new PickerEntity { Key = k }).ToList());
            }
        }
    }

    /// <summary>Edits one field's value in a text box, with a required-value validator for required fields.</summary>
    public class BaseFieldControl : CompositeControl
    {
        private readonly TextBox input = new TextBox { ID = "TextField" };

        public SPField Field { get; internal set; }
        public SPControlMode ControlMode { get; set; }
        public Guid ListId { get; set; }
        public string FieldName { get; set; }
        public SPContext RenderContext { get; set; }
        public object ItemFieldValue { get; set; }
        public object ListItemFieldValue { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Add(input);
            if (Field != null && Field.Required)
                Controls.Add(new RequiredFieldValidator { ID = "RequiredValidator", ControlToValidate = input.ID, ErrorMessage = "You can't leave this blank.", Display = ValidatorDisplay.Dynamic });
        }

        /// <summary>The text typed in; a date field gives a DateTime when the text reads as one.</summary>
        public virtual object Value
        {
            get
            {
                EnsureChildControls();
                DateTime date;
                if (Field != null && Field.Type == SPFieldType.DateTime && DateTime.TryParse(input.Text, out date)) return date;
                return input.Text;
            }
            set
            {
                EnsureChildControls();
                input.Text = Field == null ? Convert.ToString(value) : Field.GetFieldValueAsText(value);
            }
        }
    }

    /// <summary>
    /// Each of these renders the same single text box, whereas SharePoint's versions render their
    /// own editors, such as a drop-down list, radio buttons or check boxes.
    /// </summary>
    public class TextField : BaseFieldControl { }
    public class RichTextField : BaseFieldControl { }
    public class DropDownChoiceField : BaseFieldControl { }
    public class RadioButtonChoiceField : BaseFieldControl { }
    public class CheckBoxChoiceField : BaseFieldControl { }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>The tool pane's collapsible panel around an editor part's controls.</summary>
    public class TPPanel : Panel
    {
        public TPPanel(string title, Panel content, bool collapsed)
        {
            GroupingText = title;
            Controls.Add(content);
            content.Visible = !collapsed;
        }
    }
}
