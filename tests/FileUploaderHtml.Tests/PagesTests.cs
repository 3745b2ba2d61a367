/*
 * Drives the product's layout pages, user controls and hide action through the in-process site
 * host, posting forms as a browser does with the hidden inputs of the previous answer. It covers
 * item metadata editing, query string building, power-user storage, web and list settings, and the
 * licence notice that replaces the uploader. Scratch .aspx pages written into the site folder host
 * the user controls. Some tests change stored configuration for the Videos and Contracts lists in
 * the shared site.
 */
using System.IO;
using System.Net;
using FileUploaderHtml.Configuration;
using Xunit;

namespace FileUploaderHtml.Tests
{
    [Collection("site")]
    public class PagesTests
    {
        /// <summary>
        /// Every page URL is built from this layouts folder.
        /// </summary>
        private const string Pages = "/_layouts/15/FileUploaderHtml/Pages/";
        /// <summary>
        /// Control name prefixes of the Title and Category field editors; a text editor's input is
        /// posted as the prefix plus $TextField.
        /// </summary>
        private const string Title = "fldx_fa564e0f_0c70_4ab9_b863_0177e6ddd247";
        private const string Category = "fldx_e1000001_0000_4000_8000_000000000001";
        private readonly SiteFixture site;

        public PagesTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Appends one digit to a fixed prefix, so it only builds valid ids for n from 0 to 9.
        /// </summary>
        private static string Field(int n) { return "fldx_e1000001_0000_4000_8000_00000000000" + n; }

        [Fact]
        public void ItemEditPageSaveWritesTheDialogScriptWithFieldsAndMetadata()
        {
            var url = Pages + "ItemEditPage.aspx?listId=" + SiteFixture.Documents;
            // The page is fetched first because PostForm reuses its hidden inputs.
            var page = site.Get(url);
            Assert.Contains(Field(6) + "$TextField", page.Text);

            // Posts a text, a date, a lookup in "id;#text" form, a user account, a "label|id"
            // value for Field(7) and a note.
            var saved = site.PostForm(url, page, "btnSave", "OK", Title + "$TextField", "Budget", Category + "$TextField", "Memo",
                Field(3) + "$TextField", "2026-01-15", Field(5) + "$TextField", "1;#Alpha", Field(6) + "$TextField", "contoso\\jdoe",
                Field(7), "Sales|a7e3c1d5-9b2f-4d8e-8c6a-1f3e5d7b9a20", Field(2), "Some notes");

            // A successful save answers only with a script that hands the values to the dialog
            // host as JSON through commitPopup.
            Assert.StartsWith("<script type='text/javascript'>window.frameElement.commitPopup([[", saved.Text);
            Assert.Contains("\"Name\":\"Title\",\"Type\":\"System.String\",\"Value\":\"Budget\"}", saved.Text);
            // The posted date comes back with a 00:00 time and an unchanged day, although the
            // fixture runs five hours behind UTC.
            Assert.Contains("\"Name\":\"DueDate\",\"Type\":\"System.DateTime\",\"Value\":\"2026-01-15 00:00\"}", saved.Text);
            // Lookup and user values are reduced to ids: "1;#Alpha" becomes 1, and the posted
            // account resolves to user 2.
            Assert.Contains("\"Name\":\"Project\",\"Type\":\"Microsoft.SharePoint.SPFieldLookupValue\",\"Value\":\"1\"}", saved.Text);
            Assert.Contains("\"Name\":\"DocOwner\",\"Type\":\"Microsoft.SharePoint.SPFieldUserValue\",\"Value\":\"2\"}", saved.Text);
            // The Field(7) value travels as separate metadata carrying its field name and term
            // group.
            Assert.Contains("\"FieldName\":\"Department\",\"TermGroupName\":\"Corporate\"", saved.Text);
        }

        [Fact]
        public void ItemEditPageKeepsTheFormWhenARequiredFieldIsEmpty()
        {
            var url = Pages + "ItemEditPage.aspx?listId=" + SiteFixture.Documents;
            // Category is required, so posting it empty keeps the form with the validation text
            // and no commitPopup.
            var saved = site.PostForm(url, site.Get(url), "btnSave", "OK", Title + "$TextField", "Budget", Category + "$TextField", "");

            Assert.DoesNotContain("commitPopup", saved.Text);
            Assert.Contains("You can't leave this blank.", saved.Text);
        }

        [Fact]
        public void QueryStringGeneratorGoesFromFieldsToValuesToTheQueryString()
        {
            // The page works in two steps. The first OK picks fields, and the second fills in
            // values and builds the query string with the prefix "up".
            var url = Pages + "QueryStringGenerator.aspx?listId=" + SiteFixture.Documents + "&prefix=up";
            // The picker's hidden field takes the chosen field GUIDs as a comma-separated list.
            var fields = site.PostForm(url, site.Get(url), "btnOK", "OK",
                "FieldsPickerID$vfd_hfFields", "fa564e0f-0c70-4ab9-b863-0177e6ddd247,e1000001-0000-4000-8000-000000000001");
            Assert.Contains("<option value=\"0x010100A1B2C3\">Report</option>", fields.Text);
            // After picking, each editor id puts the content type id, here 0x0101, in front of the
            // field GUID.
            var field = "ItemEditID$fldx_0x0101fa564e0f_0c70_4ab9_b863_0177e6ddd247$TextField";
            Assert.Contains(field, fields.Text);

            var result = site.PostForm(url, fields, "btnOK", "OK", "ItemEditID$ddlContentTypes", "0x0101", field, "Q 1",
                "ItemEditID$fldx_0x0101e1000001_0000_4000_8000_000000000001$TextField", "Memo");

            // The up_fields list names Title, Category and ContentType, with commas escaped as
            // %2c. One prefixed parameter per value follows; "Q 1" becomes Q%201 and the page
            // HTML-encodes the ampersands.
            Assert.Contains("?up_fields=Title%2cCategory%2cContentType&amp;up_Title=Q%201&amp;up_Category=Memo&amp;up_ContentType=0x0101", result.Text);

            // Contracts has one content type, so there is no content type drop-down.
            var single = Pages + "QueryStringGenerator.aspx?listId=" + SiteFixture.Contracts;
            // Without a prefix argument, the names carry no prefix; ContentType is still listed in
            // fields, but no ContentType value follows.
            var title = site.PostForm(single, site.Get(single), "btnOK", "OK", "FieldsPickerID$vfd_hfFields", "fa564e0f-0c70-4ab9-b863-0177e6ddd247");
            var lease = site.PostForm(single, title, "btnOK", "OK", "ItemEditID$fldx_0x0101fa564e0f_0c70_4ab9_b863_0177e6ddd247$TextField", "Lease");
            Assert.Contains("?fields=Title%2cContentType&amp;Title=Lease", lease.Text);
        }

        [Fact]
        public void FileUploaderUsersStoresThePowerUsers()
        {
            var url = Pages + "FileUploaderUsers.aspx";
            // The accounts are posted with a space after the semicolon. Saving answers with a 302,
            // and reloading shows them rejoined without the space.
            var saved = site.PostForm(url, site.Get(url), "btnOk", "OK", "upUserPicker", "contoso\\jdoe; contoso\\asmith");

            Assert.Equal(302, saved.Status);
            Assert.Contains("value=\"contoso\\jdoe;contoso\\asmith\"", site.Get(url).Text);
        }

        [Fact]
        public void ConfigPageShowsTheNoticeAndStoresSettingsBehindIt()
        {
            // An empty listId edits the web-level settings. The page shows the licence notice
            // instead of the size input, and it does so with either an empty or a missing listId.
            var web = Pages + "FileUploaderConfigPage.aspx?listId=";
            var page = site.Get(web);
            Assert.Contains("spanPriradorLicense", page.Text);
            Assert.DoesNotContain("txbFileSize", page.Text);
            Assert.Contains("spanPriradorLicense", site.Get(Pages + "FileUploaderConfigPage.aspx").Text);

            // Posting still stores the web settings behind the notice and redirects to the web's
            // settings page.
            var saved = site.PostForm(web, page, "btnOk", "OK", "txbFileSize", "12", "txbFilesTypes", "PDF");
            Assert.Equal("http://127.0.0.1:8080/_layouts/settings.aspx", saved.Headers["Location"]);

            var list = Pages + "FileUploaderConfigPage.aspx?listId=" + SiteFixture.Videos;
            // Videos is set to follow the web, so its own size of 99 is ignored and the upload
            // handler reports the web's 12 and a lower-cased pdf.
            site.PostForm(list, site.Get(list), "btnOk", "OK", "cbFollowWebSettings", "on", "txbFileSize", "99");
            var config = site.Get("/_layouts/15/FileUploaderHtml/Api/Upload.ashx?c=config&list=" + SiteFixture.Videos).Text;
            Assert.Contains("\"maxFileSize\":12", config);
            Assert.Contains("\"allowedFileTypes\":[\"pdf\"]", config);

            // Cancel redirects to the list's settings page, passing the list id.
            var cancelled = site.PostForm(list, site.Get(list), "btnCancel", "Cancel");
            Assert.Equal("http://127.0.0.1:8080/_layouts/listedit.aspx?List=" + SiteFixture.Videos, cancelled.Headers["Location"]);
        }

        [Fact]
        public void UploaderPageShowsTheLicenceNoticeAndNoUploader()
        {
            // With the licence expired, the uploader page shows the notice and renders no uploader
            // element.
            var page = site.Get(Pages + "FileUploaderPage.aspx?List=" + SiteFixture.Documents);

            Assert.Contains("is expired", page.Text);
            Assert.DoesNotContain("priradorUploader", page.Text);
        }

        /// <summary>
        /// Each ConfigType gives one sentence naming where the settings come from; the Parent case
        /// includes the site title.
        /// </summary>
        [Theory]
        [InlineData(ConfigType.Parent, "The uploader uses the settings of the site Team Site.")]
        [InlineData(ConfigType.Own, "The uploader uses this library&#39;s settings.")]
        [InlineData(ConfigType.WebPart, "The uploader uses this web part&#39;s settings.")]
        [InlineData(ConfigType.Default, "The uploader uses the default settings.")]
        public void UploaderControlNamesTheSourceOfItsSettings(ConfigType type, string message)
        {
            // A scratch page in the site folder hosts the user control and sets its GeneralConfig
            // from the type query value, with a fixed list id.
            File.WriteAllText(Path.Combine(site.SitePath, "uploadertry.aspx"),
                "<%@ Page Language=\"C#\" %><%@ Register TagPrefix=\"t\" TagName=\"U\" Src=\"~/_controltemplates/15/FileUploaderHtml/FileUploaderControl.ascx\" %>"
                + "<script runat=\"server\">protected void Page_Load(object s, EventArgs e) { u.GeneralConfig = new FileUploaderHtml.Configuration.ConfigItem { "
                + "Type = (FileUploaderHtml.Configuration.ConfigType)int.Parse(Request[\"type\"]), ListId = \"L1\" }; }</script>"
                + "<html><head runat=\"server\" /><body><form runat=\"server\"><t:U ID=\"u\" runat=\"server\" /></form></body></html>");

            var page = site.Get("/uploadertry.aspx?type=" + (int)type);

            Assert.Contains("data-list=\"L1\"", page.Text);
            // Apostrophes may be encoded either way, so both the expected text and the page are
            // reduced to a plain ' before comparing.
            Assert.Contains(WebUtility.HtmlEncode(message).Replace("&amp;#39;", "&#39;").Replace("&#39;", "'"), page.Text.Replace("&#39;", "'"));
        }

        [Fact]
        public void GeneralEditToolPartControlListsLibrariesAndCopiesEditsIntoItsConfig()
        {
            // Config and Update are non-public, so the scratch page reaches them by reflection. It
            // sets Config only on the first request and writes the config after Update as
            // [list;size;types].
            File.WriteAllText(Path.Combine(site.SitePath, "toolparttry.aspx"),
                "<%@ Page Language=\"C#\" %><%@ Register TagPrefix=\"t\" TagName=\"G\" Src=\"~/_controltemplates/15/FileUploaderHtml/EditToolParts/GeneralEditToolPartControl.ascx\" %>"
                + "<script runat=\"server\">protected void Page_Init(object s, EventArgs e) { var p = g.GetType().GetProperty(\"Config\", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); "
                + "if (!IsPostBack) p.SetValue(g, new FileUploaderHtml.Configuration.ConfigItem { ListId = \"" + SiteFixture.Videos + "\", FileSize = 4 }); }"
                + "protected void Update(object s, EventArgs e) { g.GetType().GetMethod(\"Update\", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(g, null); "
                + "var c = (FileUploaderHtml.Configuration.ConfigItem)g.GetType().GetProperty(\"Config\", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(g); "
                + "Response.Write(\"[\" + c.ListId + \";\" + c.FileSize + \";\" + c.FileTypes + \"]\"); }</script>"
                + "<html><head runat=\"server\" /><body><form runat=\"server\"><t:G ID=\"g\" runat=\"server\" /><asp:Button ID=\"b\" runat=\"server\" OnClick=\"Update\" /></form></body></html>");

            var page = site.Get("/toolparttry.aspx");
            // Only some lists are offered: Videos, preselected from Config, and Contracts appear,
            // while Projects does not.
            Assert.Contains("<option selected=\"selected\" value=\"" + SiteFixture.Videos + "\">Videos</option>", page.Text);
            Assert.Contains("<option value=\"" + SiteFixture.Contracts + "\">Contracts</option>", page.Text);
            Assert.DoesNotContain("Projects", page.Text);
            Assert.Contains("value=\"4\"", page.Text);

            // The post changes the list, size and types; Update copies them into the config,
            // lower-casing DOCX to docx.
            var updated = site.PostForm("/toolparttry.aspx", page, "b", "b", "g$ddlLists", SiteFixture.Documents, "g$txbFileSize", "8", "g$txbFileTypes", "DOCX");
            Assert.StartsWith("[" + SiteFixture.Documents + ";8;docx]", updated.Text);
        }

        [Fact]
        public void HideActionRegistersTheHidingStyleWhenTheListIsDisabledForTheUser()
        {
            // A config limited to the Reviewers group makes the list page link the hiding
            // stylesheet for the requesting user.
            site.Agent.Run(InSite.SaveConfig, SiteFixture.Contracts + "|" + new ConfigItem { SPGroups = new System.Collections.Generic.List<string> { "Reviewers" } }.ToXml());
            Assert.Contains("hidePriradorUpload.css", site.Get("/default.aspx?List=" + SiteFixture.Contracts).Text);

            // Storing a config with IsDisable false drops the stylesheet, and the page then shows
            // the licence notice.
            site.Agent.Run(InSite.SaveConfig, SiteFixture.Contracts + "|" + new ConfigItem { IsDisable = false }.ToXml());
            var page = site.Get("/default.aspx?List=" + SiteFixture.Contracts);
            Assert.DoesNotContain("hidePriradorUpload.css", page.Text);
            Assert.Contains("spanPriradorLicense", page.Text);
        }
    }
}
