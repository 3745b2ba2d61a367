using FileUploaderHtml.Helpers;
using FileUploaderHtml.Model;
using Microsoft.SharePoint;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;

namespace FileUploaderHtml.Configuration
{
    /// <summary>
    /// Represents UploaderApi configuration.
    /// </summary>
    [KnownType(typeof(Locale))]
    [KnownType(typeof(ItemField))]
    [DataContract]
    public class UploaderConfig
    {
        /// <summary>
        /// Gets or sets document library ID.
        /// </summary>
        [DataMember(Name = "listID")]
        public string ListID { get; set; }
        /// <summary>
        /// Gets or sets document library title.
        /// </summary>
        [DataMember(Name = "listTitle")]
        public string ListTitle { get; set; }

        [DataMember(Name = "itemID")]
        public int ItemID { get; set; }
        /// <summary>
        /// Gets or sets path to upload file.
        /// </summary>
        [DataMember(Name = "folderPath")]
        public string FolderPath { get; set; }
        /// <summary>
        /// Gets or sets if it's necessary to find and rewrite existing file.
        /// </summary>
        [DataMember(Name = "overwriteFiles")]
        public bool OverwriteFiles { get; set; }
        /// <summary>
        /// Gets or sets do rewrite option is available.
        /// </summary>
        [DataMember(Name = "allowToChangeOverwrite")]
        public bool AllowToChangeOverwrite { get; set; }
        /// <summary>
        /// Gets or sets do path changing option is available.
        /// </summary>
        [DataMember(Name = "allowToChangeFolderPath")]
        public bool AllowToChangeFolderPath { get; set; }
        /// <summary>
        /// Gets or sets option to set properties to all files.
        /// </summary>
        [DataMember(Name = "allowSetAllFilesProps")]
        public bool AllowSetAllFilesProps { get; set; }
        /// <summary>
        /// Gets or sets option to replace invalid characters in file name.
        /// </summary>
        [DataMember(Name = "replaceFileNameChar")]
        public bool ReplaceFileNameChar { get; set; }
        /// <summary>
        /// Gets or sets max file size which can be uploaded.
        /// </summary>
        [DataMember(Name = "maxFileSize")]
        public int MaxFileSize { get; set; }
        /// <summary>
        /// Gets or sets max sum size of all files which can be uploaded.
        /// </summary>
        [DataMember(Name = "totalFileSize")]
        public int TotalFileSize { get; set; }
        /// <summary>
        /// Gets or sets allowed file types.
        /// </summary>
        [DataMember(Name = "allowedFileTypes")]
        public List<string> AllowedFileTypes { get; set; }
        /// <summary>
        /// Gets or sets blocked file types.
        /// </summary>
        [DataMember(Name = "blockedFileTypes")]
        public List<string> BlockedFileTypes { get; set; }
        /// <summary>
        /// Gets or sets files to ignore while uploading.
        /// </summary>
        [DataMember(Name = "ignoredFiles")]
        public List<string> IgnoredFiles { get; set; }
        /// <summary>
        /// Gets or sets properties available for editing.
        /// </summary>
        [DataMember(Name = "availablePropsForEdit")]
        public List<string> AvailablePropsForEdit { get; set; }
        /// <summary>
        /// Gets or sets locale.
        /// </summary>
        [DataMember(Name = "locale")]
        public Locale Locale { get; set; }
        /// <summary>
        /// Gets or sets predefined default values for document library fields.
        /// </summary>
        [DataMember(Name = "predefinedFields")]
        public ItemFieldsValues PredefinedFields { get; set; }

        [DataMember(Name = "contentTypes")]
        public IEnumerable<ContentTypeInfo> ContentTypes { get; set; }

        [DataMember(Name = "checkinFiles")]
        public bool CheckinFiles { get; set; }

        [DataMember(Name = "isDisable")]
        public bool? IsDisable { get; set; }

        /// <summary>
        /// Constructor creates UploaderConfig instance from ConfigItem
        /// and sets default locale.
        /// </summary>
        /// <param name="item">Represents ConfigItem.</param>
        public UploaderConfig(ConfigItem item)
        {
            // Checked first because every later line reads from item.
            Validation.ArgumentNotNull(item, "ConfigItem");

            this.ListID = item.ListId;
            this.FolderPath = item.FolderPath;
            // Needs an SPContext, and a ListId, when there is one, must parse as a GUID. A null or
            // empty folder path then falls back to the server-relative URL of the library's root
            // folder; the web-level config has no list.
            if (!string.IsNullOrEmpty(this.ListID))
            {
                this.ListTitle = SPContext.Current.Web.Lists[new Guid(this.ListID)].Title;
                this.FolderPath = String.IsNullOrEmpty(item.FolderPath) ? SPContext.Current.Web.Lists[new Guid(this.ListID)].RootFolder.ServerRelativeUrl : item.FolderPath;
            }
            this.OverwriteFiles = item.OverwriteFiles;
            this.AllowToChangeOverwrite = item.ShowOverwriteOption;
            this.AllowToChangeFolderPath = item.ShowChangeFolderOption;
            this.AllowSetAllFilesProps = item.ShowAllFilesProperties;
            this.ReplaceFileNameChar = item.ReplaceInvalidNameChar;
            // Sizes are copied unchanged; this class adds no unit conversion or range check.
            this.MaxFileSize = item.FileSize;
            this.TotalFileSize = item.AllFilesSize;
            this.ItemID = item.ItemID;
            this.CheckinFiles = item.CheckinFiles;
            this.IsDisable = item.IsDisable;

            // These lists are never null, so the JSON always carries an array, empty when nothing
            // is configured.
            this.AllowedFileTypes = new List<string>();
            if (!string.IsNullOrEmpty(item.FileTypes))
            {
                // Comma-separated, with empty pieces dropped and nothing trimmed: "doc, pdf,,txt"
                // gives "doc", " pdf", "txt". Blocked types and ignored files split the same way.
                string[] types = item.FileTypes.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.AllowedFileTypes.AddRange(types);
            }

            this.BlockedFileTypes = new List<string>();
            if (!string.IsNullOrEmpty(item.BlockedTypes))
            {
                string[] types = item.BlockedTypes.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.BlockedFileTypes.AddRange(types);
            }

            this.IgnoredFiles = new List<string>();
            if (!string.IsNullOrEmpty(item.IgnoredFiles))
            {
                string[] ignoredFiles = item.IgnoredFiles.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.IgnoredFiles.AddRange(ignoredFiles);
            }

            this.AvailablePropsForEdit = new List<string>();
            if (item.EditFields != null && item.EditFields.Count > 0)
            {
                // Shares the item's list rather than copying it, so later changes to either show
                // in both.
                this.AvailablePropsForEdit = item.EditFields;
            }

            this.PredefinedFields = new ItemFieldsValues();
            if (!string.IsNullOrEmpty(item.PredefinedFields))
            {
                this.PredefinedFields = ItemFieldsValues.FromJson(item.PredefinedFields);
            }

            this.Locale = new Locale();
        }

        /// <summary>
        /// Returns the whole config, Locale included, as one JSON object keyed by the DataMember
        /// names.
        /// </summary>
        internal string ToJson()
        {
            var serializer = new DataContractJsonSerializer(typeof(UploaderConfig));
            string jsonData = string.Empty;
            using (var m = new MemoryStream())
            {
                serializer.WriteObject(m, this);
                // Rewind after writing; otherwise ReadToEnd starts at the end and returns an empty
                // string.
                m.Position = 0;
                using (var r = new StreamReader(m))
                {
                    // The serializer writes UTF-8 by default, which StreamReader also assumes, so
                    // the text decodes as written.
                    jsonData = r.ReadToEnd();
                }
            }
            return jsonData;
        }
    }
}
