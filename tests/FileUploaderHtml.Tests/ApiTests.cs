using System.Collections.Generic;
using FileUploaderHtml.Configuration;
using Xunit;

namespace FileUploaderHtml.Tests
{
    [Collection("site")]
    public class ApiTests
    {
        /// <summary>
        /// Every handler sits under this path. A test picks one by file name (Upload.ashx,
        /// Field.ashx and so on) and picks its command with the c query parameter.
        /// </summary>
        private const string Api = "/_layouts/15/FileUploaderHtml/Api/";
        /// <summary>
        /// Term strings in "label|id" form. The taxonomy calls send these and read them back, and a
        /// multi-value field joins several with ';'.
        /// </summary>
        private const string Sales = "Sales|a7e3c1d5-9b2f-4d8e-8c6a-1f3e5d7b9a20";
        private const string Finance = "Finance|c9a5e3f7-1d4b-4fa0-8e8c-3b5a7f9d1c42";
        private readonly SiteFixture site;

        public ApiTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Runs code inside the site through the fixture's agent, with one string argument, and
        /// returns its string answer. Compound arguments are joined with '|'.
        /// </summary>
        private string Run(System.Func<string, string> code, string argument) { return site.Agent.Run(code, argument); }

        /// <summary>
        /// The config's XML goes after the list id. Saving a new ConfigItem is how a test clears
        /// settings that an earlier one stored.
        /// </summary>
        private void SaveConfig(string listId, ConfigItem config) { Run(InSite.SaveConfig, listId + "|" + config.ToXml()); }

        [Fact]
        public void UploadStoresTheFileInThePostedFolderAndAnswersItsId()
        {
            // For a new file the answer is 200, with the new item's id as its text. DescribeFile
            // then gives that id, an empty middle part and the stored content.
            var response = site.Upload("/Shared Documents/Reports", "q1.txt", "first quarter", false);

            Assert.Equal(200, response.Status);
            Assert.Equal(response.Text + ";;first quarter", Run(InSite.DescribeFile, "/Shared Documents/Reports/q1.txt"));

            // The same name again must fail with 500 and a JSON message, and the first content
            // must stay in place.
            var again = site.Upload("/Shared Documents/Reports", "q1.txt", "second quarter", false);
            Assert.Equal(500, again.Status);
            Assert.StartsWith("{\"message\":\"A file with the name", again.Text);
            Assert.EndsWith(";first quarter", Run(InSite.DescribeFile, "/Shared Documents/Reports/q1.txt"));
        }

        [Fact]
        public void UploadStripsForbiddenSymbolsAndChecksInWhenTheConfigSaysSo()
        {
            // With '#' and '%' forbidden, "a#b%.txt" has to be stored as "ab.txt", and with
            // CheckinFiles the middle part must be empty. Substring(1) drops the leading item id,
            // which it takes to be one digit.
            SaveConfig(SiteFixture.Contracts, new ConfigItem { ForbiddenSymbols = "#%#", CheckinFiles = true });
            site.Upload("/Contracts", "a#b%.txt", "signed", false);
            Assert.StartsWith(";;", Run(InSite.DescribeFile, "/Contracts/ab.txt").Substring(1));

            // Under a default config the middle part must name Site Admin instead of being empty.
            SaveConfig(SiteFixture.Contracts, new ConfigItem());
            site.Upload("/Contracts", "draft.txt", "draft", false);
            Assert.Contains(";Site Admin;", Run(InSite.DescribeFile, "/Contracts/draft.txt"));
        }

        [Fact]
        public void UploadOverAFileWithMetadataChecksItOutReplacesAndChecksItIn()
        {
            // Category is not passed by the upload, so Policy must be the value the replaced item
            // kept, next to the new content and an empty middle part.
            var response = site.Upload("/Shared Documents/Reports", "policy.docx", "new policy", true);

            Assert.Equal(200, response.Status);
            Assert.Equal(response.Text + ";;new policy", Run(InSite.DescribeFile, "/Shared Documents/Reports/policy.docx"));
            Assert.Equal("Policy", Run(InSite.ItemValue, SiteFixture.Documents + "|" + response.Text + "|Category"));
        }

        [Fact]
        public void UploadPutsAVideoIntoAVideoSet()
        {
            // A video goes into a folder named after the file without its extension. For example,
            // launch.mp4 posted to /Videos ends up at /Videos/launch/launch.mp4.
            var response = site.Upload("/Videos", "launch.mp4", "frames", false, "video/mp4");

            Assert.Equal(response.Text + ";;frames", Run(InSite.DescribeFile, "/Videos/launch/launch.mp4"));
        }

        [Fact]
        public void UploadWithoutAFileOrWithAnEmptyOneAnswersNothing()
        {
            // A form post that names only the folder carries no file, yet the handler still
            // answers 200 with an empty body.
            var response = site.Post(Api + "Upload.ashx", "folder=%2FVideos", "application/x-www-form-urlencoded");

            Assert.Equal(200, response.Status);
            Assert.Equal(string.Empty, response.Text);

            // A zero-length file is handled the same way and nothing is stored, so DescribeFile
            // answers "missing".
            var empty = site.Upload("/Videos", "empty.txt", string.Empty, false);
            Assert.Equal(string.Empty, empty.Text);
            Assert.Equal("missing", Run(InSite.DescribeFile, "/Videos/empty.txt"));
        }

        [Fact]
        public void ConfigGetWorksOutIsDisableFromTheGroups()
        {
            // With only Reviewers allowed, the current user is expected to be shut out. The
            // config's FileSize comes back as maxFileSize.
            SaveConfig(SiteFixture.Projects, new ConfigItem { SPGroups = new List<string> { "Reviewers" }, FileSize = 5 });
            var response = site.Get(Api + "Upload.ashx?c=config&list=" + SiteFixture.Projects);
            Assert.Contains("\"isDisable\":true", response.Text);
            Assert.Contains("\"maxFileSize\":5", response.Text);
            Assert.Contains("\"listTitle\":\"Projects\"", response.Text);

            // The current user is in Site Owners, which owns Uploaders.
            SaveConfig(SiteFixture.Projects, new ConfigItem { SPGroups = new List<string> { "Uploaders" } });
            Assert.Contains("\"isDisable\":false", site.Get(Api + "Upload.ashx?c=config&list=" + SiteFixture.Projects).Text);

            // Without a list the config is for the web, so the answer is 200 with a null listID.
            // An unknown command on Upload.ashx gives 404, whereas Field.ashx and Taxonomy.ashx
            // answer 500 (see the last test).
            var web = site.Get(Api + "Upload.ashx?c=config");
            Assert.Equal(200, web.Status);
            Assert.Contains("\"listID\":null", web.Text);
            Assert.Equal(404, site.Get(Api + "Upload.ashx?c=other").Status);
        }

        [Fact]
        public void AttachmentsAddTheBodyUnderTheSanitisedNameAndOverwrite()
        {
            SaveConfig(SiteFixture.Projects, new ConfigItem { ForbiddenSymbols = "!" });
            // The request body becomes an attachment of item 2 in Projects. Since '!' is
            // forbidden, notes!.txt is stored as notes.txt.
            var url = Api + "Attachments.ashx?c=upload&listID=" + SiteFixture.Projects + "&itemID=2&name=notes!.txt&overwrite=";

            // The first add gives 200, the same name without overwrite gives 500, and with
            // overwrite it gives 200 again. Afterwards the item holds the one attachment
            // notes.txt.
            Assert.Equal(200, site.Post(url + "false", "one").Status);
            Assert.Equal(500, site.Post(url + "false", "two").Status);
            Assert.Equal(200, site.Post(url + "true", "three").Status);
            Assert.Equal("notes.txt", Run(InSite.Attachments, SiteFixture.Projects + "|2"));
        }

        [Fact]
        public void FieldUpdateSetsValuesAndChecksTheFileIn()
        {
            var id = site.Upload("/Contracts", "terms.txt", "terms", false).Text;
            // A field update is a JSON array of internal name, type and value, and the content
            // type is given by its id as a Computed field.
            var body = "[{\"fieldInternalName\":\"Title\",\"type\":\"Text\",\"value\":\"Terms\"},"
                + "{\"fieldInternalName\":\"ContentType\",\"type\":\"Computed\",\"value\":\"0x0101\"}]";
            Assert.Equal(200, site.Post(Api + "Field.ashx?c=updatefield&listID=" + SiteFixture.Contracts + "&itemID=" + id, body).Status);
            Assert.Equal("Terms", Run(InSite.ItemValue, SiteFixture.Contracts + "|" + id + "|Title"));
            // After the update the middle part must be empty again.
            Assert.Equal(id + ";;terms", Run(InSite.DescribeFile, "/Contracts/terms.txt"));

            id = site.Upload("/Shared Documents", "memo.txt", "memo", false).Text;
            body = "[{\"fieldInternalName\":\"Category\",\"type\":\"Choice\",\"value\":\"Memo\"},"
                + "{\"fieldInternalName\":\"DueDate\",\"type\":\"DateTime\",\"value\":\"86400000\"},"
                + "{\"fieldInternalName\":\"ContentType\",\"type\":\"Computed\",\"value\":\"0x010100A1B2C3\"}]";
            site.Post(Api + "Field.ashx?c=updatefield&listID=" + SiteFixture.Documents + "&itemID=" + id, body);
            var item = SiteFixture.Documents + "|" + id + "|";
            Assert.Equal("Memo", Run(InSite.ItemValue, item + "Category"));
            // Read as milliseconds after 1970-01-01 00:00 UTC, 86400000 is one day, giving
            // 1970-01-02 00:00 UTC. The expected text is five hours earlier, 19:00 on the first,
            // in month/day/year form.
            Assert.Equal("01/01/1970 19:00:00", Run(InSite.ItemValue, item + "DueDate"));
            // Set by the id 0x010100A1B2C3, the content type reads back by its name, Report.
            Assert.Equal("Report", Run(InSite.ItemValue, item + "ContentType"));
        }

        [Fact]
        public void EditableFieldsLeaveOutTaxonomyAndNotesForTheQueryString()
        {
            // With forQueryString=true the answer must drop Department, the taxonomy field, and
            // Notes, while Category stays. Reviewers is absent from both answers.
            var all = site.Get(Api + "Field.ashx?c=geteditablefields&listID=" + SiteFixture.Documents).Text;
            var forQueryString = site.Get(Api + "Field.ashx?c=geteditablefields&forQueryString=true&listID=" + SiteFixture.Documents).Text;

            Assert.Contains("\"Department\"", all);
            Assert.Contains("\"Notes\"", all);
            Assert.DoesNotContain("\"Reviewers\"", all);
            Assert.DoesNotContain("\"Department\"", forQueryString);
            Assert.DoesNotContain("\"Notes\"", forQueryString);
            Assert.Contains("\"Category\"", forQueryString);
        }

        [Fact]
        public void ContentTypesAnswerTheirRequiredFields()
        {
            var json = site.Get(Api + "Field.ashx?c=getcontenttypes&listID=" + SiteFixture.Documents).Text;

            // FileLeafRef, the file name field, must not be listed as required.
            Assert.Contains("{\"id\":\"0x010100A1B2C3\",\"requiredFields\":[{\"fieldDisplayName\":\"Category\"", json);
            Assert.DoesNotContain("FileLeafRef", json);
        }

        [Fact]
        public void ItemFieldsDataComesFromTheQueryStringWithAndWithoutPrefix()
        {
            var url = Api + "Field.ashx?c=getitemfieldsdatafromquerystring&listID=" + SiteFixture.Documents;
            // Without a prefix the plain query names are read. Title=Plain comes back as a Text
            // field with its id, and Department's term string is echoed along with its term set.
            var plain = site.Get(url + "&Title=Plain&Department=" + System.Uri.EscapeDataString(Sales)).Text;
            Assert.Contains("\"fieldInternalName\":\"Title\",\"id\":\"fa564e0f-0c70-4ab9-b863-0177e6ddd247\",\"type\":\"Text\",\"value\":\"Plain\"", plain);
            Assert.Contains("\"terms\":\"" + Sales + "\"", plain);
            Assert.Contains("\"termSetName\":\"Departments\"", plain);

            // With QueryStringPrefix=up only up_ names count, so Title=Plain must not show up
            // anywhere.
            var prefixed = site.Get(url + "&QueryStringPrefix=up&Title=Plain&up_Title=Prefixed").Text;
            Assert.Contains("\"value\":\"Prefixed\"", prefixed);
            Assert.DoesNotContain("Plain", prefixed);
        }

        [Fact]
        public void AvailableFieldsAreTheRequestedOnesPlusTheRequired()
        {
            var url = Api + "Field.ashx?c=getavailableforeditfields&listID=" + SiteFixture.Documents;

            // Requested fields come first in request order, then the id common to both answers;
            // Unknown is dropped. The prefix applies to the fields parameter too, as p_fields.
            // With no fields parameter the answer is empty, with no required field added either.
            Assert.Equal("[\"fa564e0f-0c70-4ab9-b863-0177e6ddd247\",\"e1000001-0000-4000-8000-000000000001\"]", site.Get(url + "&fields=Title,Unknown").Text);
            Assert.Equal("[\"e1000001-0000-4000-8000-000000000003\",\"e1000001-0000-4000-8000-000000000001\"]", site.Get(url + "&QueryStringPrefix=p&p_fields=DueDate").Text);
            Assert.Equal("[]", site.Get(url).Text);
        }

        [Fact]
        public void TaxonomyUpdateSetsSingleAndMultiValues()
        {
            var id = site.Upload("/Shared Documents", "budget.xlsx", "numbers", false).Text;
            // One JSON object names the item, the list and, per field, a terms string. Department
            // takes one term and Audience takes two joined by ';', and both must read back exactly
            // as sent.
            var body = "{\"itemID\":" + id + ",\"listID\":\"" + SiteFixture.Documents + "\",\"values\":["
                + "{\"fieldInternalName\":\"Department\",\"terms\":\"" + Finance + "\"},"
                + "{\"fieldInternalName\":\"Audience\",\"terms\":\"" + Sales + ";" + Finance + "\"}]}";

            Assert.Equal(200, site.Post(Api + "Taxonomy.ashx?c=updatefield", body).Status);
            Assert.Equal(Finance, Run(InSite.ItemValue, SiteFixture.Documents + "|" + id + "|Department"));
            Assert.Equal(Sales + ";" + Finance, Run(InSite.ItemValue, SiteFixture.Documents + "|" + id + "|Audience"));
        }

        [Fact]
        public void RegionalSettingsAnswerTheWebsCulture()
        {
            // The web's language 1033 comes back as UICulture, together with its culture name
            // en-US.
            Assert.Equal("{\"UICulture\":1033,\"cultureName\":\"en-US\"}", site.Get(Api + "Config.ashx?c=getregionalsettings").Text);
        }

        [Fact]
        public void CheckLicenseAnswersTheRefusal()
        {
            var json = site.Get(Api + "Licenses.ashx?c=checklicense").Text;

            // The answer is a serialised pair whose first value is false and whose second value
            // begins with the refusal message.
            Assert.StartsWith("{\"Item1\":false,\"Item2\":\"No valid licence", json);
        }

        [Theory]
        [InlineData("GET", "Field.ashx?c=geteditablefields", "Argument must not be null")]
        [InlineData("GET", "Field.ashx?c=getcontenttypes&listID=not-a-guid", "Guid")]
        [InlineData("GET", "Field.ashx?c=unknown", "unknown")]
        [InlineData("PUT", "Upload.ashx", "PUT")]
        [InlineData("POST", "Taxonomy.ashx?c=other", "other")]
        [InlineData("GET", "Attachments.ashx?c=upload", "GET")]
        public void FailuresAnswer500WithTheFault(string method, string url, string message)
        {
            // Each case sends an empty body with no content type and expects 500 with a JSON
            // message containing the given text. The cases are a missing listID, a listID that is
            // no Guid, an unknown command, or a method the handler does not take.
            var response = site.Send(method, Api + url, new byte[0], null);

            Assert.Equal(500, response.Status);
            Assert.StartsWith("{\"message\":\"", response.Text);
            Assert.Contains(message, response.Text);
        }
    }
}
