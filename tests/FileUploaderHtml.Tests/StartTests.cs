/*
 * Smoke tests after deployment. They check that the resource handler answers in English, that
 * web.config holds the raised request limits, that each layout page opens showing a marker of its
 * content, and that the home page shows the web part's licence notice.
 */
using System.IO;
using Xunit;

namespace FileUploaderHtml.Tests
{
    [Collection("site")]
    public class StartTests
    {
        private readonly SiteFixture site;
        public StartTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void ResourcesTextAnswersTheEnglishLocale()
        {
            // Asks the config handler for resource text; the test expects the English upload
            // button label.
            var response = site.Get("/_layouts/15/FileUploaderHtml/Api/Config.ashx?c=getresourcestext");
            Assert.Equal(200, response.Status);
            Assert.Contains("\"uploadButtonText\":\"Upload\"", response.Text);
        }

        [Fact]
        public void DeployPutsTheRequestLimitsIntoWebConfig()
        {
            var config = File.ReadAllText(Path.Combine(site.SitePath, "web.config"));
            // The fixture's Deploy edits this file in the site folder, so these values show that
            // the request limits were applied.
            Assert.Contains("maxRequestLength=\"1048576\"", config);
            Assert.Contains("executionTimeout=\"3600\"", config);
        }

        /// <summary>
        /// Pages that need a licence show only the expiry notice; the others are recognised by a
        /// label or control id from their form.
        /// </summary>
        [Theory]
        [InlineData("FileUploaderPage.aspx?List=" + SiteFixture.Documents, "is expired")]
        [InlineData("FileUploaderConfigPage.aspx?listId=" + SiteFixture.Documents, "is expired")]
        [InlineData("ItemEditPage.aspx?listId=" + SiteFixture.Documents, "Due Date")]
        [InlineData("QueryStringGenerator.aspx?listId=" + SiteFixture.Documents, "vfd_source")]
        [InlineData("FileUploaderUsers.aspx", "upUserPicker")]
        public void EachPageOpens(string page, string expected)
        {
            var response = site.Get("/_layouts/15/FileUploaderHtml/Pages/" + page);
            Assert.Equal(200, response.Status);
            Assert.Contains(expected, response.Text);
        }

        [Fact]
        public void HomePageShowsTheWebPartsLicenceNotice()
        {
            var response = site.Get("/default.aspx");
            Assert.Equal(200, response.Status);
            Assert.Contains("spanPriradorLicense", response.Text);
        }
    }
}
