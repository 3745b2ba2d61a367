/*
 * Checks that list settings stored through ConfigMapper come back normalised. Lookups should find
 * them whatever the case or braces of the list id, but only under the same web key.
 */
using System;
using FileUploaderHtml.Configuration;
using Microsoft.SharePoint;
using Xunit;

namespace FileUploaderHtml.Tests
{
    public class ConfigTests
    {
        private static readonly SPSite Site = new SPSite(new Guid(SiteFixture.SiteId));

        [Fact]
        public void ListSettingsSavedThroughTheMapperComeBackAsTheRelevantConfig()
        {
            var listId = Guid.NewGuid().ToString();
            var mapper = new ConfigMapper(listId, Site, "web-a");
            mapper.SetConfig(new ConfigItem { FileSize = 7, FileTypes = " .PDF, docx,", Type = ConfigType.Own }.ToXml());

            // The same id, upper-cased and wrapped in braces, must still find the settings saved
            // under the plain lower-case id.
            var config = new ConfigMapper("{" + listId.ToUpper() + "}", Site, "web-a").GetRelevantConfig();

            Assert.Equal(7, config.FileSize);
            // The stored " .PDF, docx," is expected back lower-cased, trimmed, without dots and
            // without the empty trailing entry.
            Assert.Equal("pdf,docx", config.FileTypes);
            Assert.Equal(ConfigType.Own, config.Type);
            // Under another web key nothing is stored, so the config falls back to Default.
            Assert.Equal(ConfigType.Default, new ConfigMapper(listId, Site, "web-b").GetRelevantConfig().Type);
        }
    }
}
