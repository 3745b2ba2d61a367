/*
 * Holds one uploader configuration: the target list and folder, overwrite and folder-change
 * options, size limits, allowed file types, and group and field settings. The constructor fills in
 * defaults, and the FileTypes setter turns any assigned value into a comma-separated list. ToXml
 * and ToObject round-trip the item through ConfigSettingSerializer for storage. ToJson passes the
 * item to UploaderConfig to build the uploader's JSON config.
 */
namespace FileUploaderHtml.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    using Microsoft.SharePoint.Utilities;

    [Serializable]
    public class ConfigItem
    {
        private string _fileTypes = string.Empty;

        #region Constusctors

        /// <summary>
        /// Defaults allow overwriting and show every option. Reference-typed members not set here
        /// (ListId, FolderPath, SPGroups, EditFields, IsDisable) stay null. FileTypes goes through
        /// its setter, so it becomes an empty string.
        /// </summary>
        public ConfigItem()
        {
            this.FollowWebSetting = false;
            this.OverwriteFiles = true;
            this.ShowOverwriteOption = true;
            this.ShowChangeFolderOption = true;
            this.ReplaceInvalidNameChar = true;
            this.ShowAllFilesProperties = true;
            this.FileSize = 0;
            this.AllFilesSize = 0;
            this.FileTypes = string.Empty;
            this.Type = ConfigType.Default;
        }

        #endregion

        #region Properties

        public string ListId { get; set; }

        public string FolderPath { get; set; }

        public bool FollowWebSetting { get; set; }

        public bool OverwriteFiles { get; set; }

        public bool ShowOverwriteOption { get; set; }

        public bool ShowChangeFolderOption { get; set; }

        public bool ReplaceInvalidNameChar { get; set; }

        public bool ShowAllFilesProperties { get; set; }

        public int FileSize { get; set; }

        public int AllFilesSize { get; set; }

        public string FileTypes
        {
            get
            {
                return this._fileTypes;
            }

            // Lower-cases the value, strips every character other than letters, digits, hyphen and
            // comma, trims leading and trailing commas and HTML-encodes the result. For example, "
            // .PDF, docx ,;jpg," becomes "pdf,docx,jpg". Inner empty entries such as "a,,b" are
            // kept, and a null value throws when ToLower is called.
            set
            {
                // Remove invalid characters and set format as validation script needs it
                this._fileTypes = SPHttpUtility.HtmlEncode(Regex.Replace(
                    value.ToLower(),
                    "[^0-9a-zA-Z-,]",
                    string.Empty,
                    RegexOptions.None).Trim(',').Replace(" ", string.Empty));
            }
        }

        public ConfigType Type { get; set; }

        /// <summary>
        /// Stored as set by the settings; Upload GET replaces it with the result for the current user.
        /// </summary>
        public bool? IsDisable { get; set; }

        public List<string> SPGroups { get; set; }

        public string ForbiddenSymbols { get; set; }

        public bool CheckinFiles { get; set; }

        public int ItemID { get; set; }

        public string BlockedTypes { get; set; }

        public string IgnoredFiles { get; set; }

        public List<string> EditFields { get; set; }

        public string PredefinedFields { get; set; }

        #endregion

        internal string ToXml()
        {
            var serializer = new ConfigSettingSerializer();
            return serializer.Serialize(this.GetType(), this);
        }

        /// <summary>
        /// The uploader's JSON config for this item.
        /// </summary>
        internal string ToJson()
        {
            return new UploaderConfig(this).ToJson();
        }

        /// <summary>
        /// Returns null when the deserialized object is not a ConfigItem.
        /// </summary>
        internal static ConfigItem ToObject(string value)
        {
            var serializer = new ConfigSettingSerializer();
            return serializer.Deserialize(typeof(ConfigItem), value) as ConfigItem;
        }
    }
}
