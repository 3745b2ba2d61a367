/*
 * Holds user-facing text strings for the uploader, each filled once in the constructor by looking
 * up a resource key through ResourceHelper.GetLocalizedString. UploaderConfig builds one Locale
 * per configuration, and because both types are data contracts, UploaderConfig.ToJson writes each
 * property under its DataMember name with DataContractJsonSerializer. That Name, not the C#
 * property name, is the key in the JSON, so renaming a property leaves the output unchanged while
 * editing a Name changes it. The properties do not depend on one another, and after construction
 * they keep the looked-up text unless a caller overwrites them through the public setters.
 */
using FileUploaderHtml.Helpers;
using System.Runtime.Serialization;

namespace FileUploaderHtml.Configuration
{
    /// <summary>
    /// Represents UploaderApi Locale.
    /// </summary>
    [DataContract]
    public class Locale
    {

        /// <summary>
        /// Gets or sets error status text.
        /// </summary>
        [DataMember(Name = "statusErrorText")]
        public string StatusErrorText { get; set; }
        /// <summary>
        /// Gets or sets uploaded status text.
        /// </summary>
        [DataMember(Name = "statusUploadedText")]
        public string StatusUploadedText { get; set; }
        /// <summary>
        /// Gets or sets remove status text.
        /// </summary>
        [DataMember(Name = "statusRemoveText")]
        public string StatusRemoveText { get; set; }
        /// <summary>
        /// Gets or sets properties edit text.
        /// </summary>
        [DataMember(Name = "propertiesEditText")]
        public string PropertiesEditText { get; set; }
        /// <summary>
        /// Gets or sets properties clear text.
        /// </summary>
        [DataMember(Name = "propertiesClearText")]
        public string PropertiesClearText { get; set; }
        /// <summary>
        /// Gets or sets clear button text.
        /// </summary>
        [DataMember(Name = "clearButton")]
        public string ClearButton { get; set; }
        /// <summary>
        /// Gets or sets close button text.
        /// </summary>
        [DataMember(Name = "closeButton")]
        public string CloseButton { get; set; }
        /// <summary>
        /// Gets or sets error title text.
        /// </summary>
        [DataMember(Name = "errorTitle")]
        public string ErrorTitle { get; set; }
        /// <summary>
        /// Gets or sets buffer empty text.
        /// </summary>
        [DataMember(Name = "bufferEmptyText")]
        public string BufferEmptyText { get; set; }
        /// <summary>
        /// Gets or sets file limit reached text.
        /// </summary>
        [DataMember(Name = "fileLimitReached")]
        public string FileLimitReached { get; set; }
        /// <summary>
        /// Gets or sets file name limit reached text.
        /// </summary>
        [DataMember(Name = "fileNameLimitReached")]
        public string FileNameLimitReached { get; set; }
        /// <summary>
        /// Gets or sets full file name limit reached text.
        /// </summary>
        [DataMember(Name = "fileFullNameLimitReached")]
        public string FileFullNameLimitReached { get; set; }
        /// <summary>
        /// Gets or sets types limit text.
        /// </summary>
        [DataMember(Name = "typesLimitReached")]
        public string TypesLimitReached { get; set; }

        /// <summary>
        /// Gets or sets folder page title.
        /// </summary>
        [DataMember(Name = "folderPageTitle")]
        public string FolderPageTitle { get; set; }
        /// <summary>
        /// Gets or sets folder page selected text.
        /// </summary>
        [DataMember(Name = "folderPageSelectedText")]
        public string FolderPageSelectedText { get; set; }

        /// <summary>
        /// Gets or sets properties page title.
        /// </summary>
        [DataMember(Name = "editPageTitle")]
        public string EditPageTitle { get; set; }
        /// <summary>
        /// Gets or sets all properties title.
        /// </summary>
        [DataMember(Name = "editAllPropertiesTitle")]
        public string EditAllPropertiesTitle { get; set; }
        /// <summary>
        /// Gets or sets upload button text.
        /// </summary>
        [DataMember(Name = "uploadButtonText")]
        public string UploadButtonText { get; set; }

        /// <summary>
        /// Gets or sets reupload status text.
        /// </summary>
        [DataMember(Name = "statusReuploadText")]
        public string StatusReuploadText { get; set; }
        /// <summary>
        /// Gets or sets reupload button text.
        /// </summary>
        [DataMember(Name = "reuploadButtonText")]
        public string ReuploadButtonText { get; set; }

        /// <summary>
        /// From here to MainPage_AddFolder the resource key equals the property name, and the JSON
        /// name is the same text with a lowercase first letter: WebPart_RequestToOpenConfig is
        /// looked up under that key and written as webPart_RequestToOpenConfig. The documented
        /// properties above map to keys with different names.
        /// </summary>
        [DataMember(Name = "webPart_RequestToOpenConfig")]
        public string WebPart_RequestToOpenConfig { get; set; }
        /// <summary>
        /// Four texts, one for each configuration level named in the key (web, list, web part and
        /// default), each read from its same-named key; adding a level needs both a resource entry
        /// and an assignment in the constructor.
        /// </summary>
        [DataMember(Name = "mainPage_ConfigInfo_WebConfiguration")]
        public string MainPage_ConfigInfo_WebConfiguration { get; set; }
        [DataMember(Name = "mainPage_ConfigInfo_ListConfiguration")]
        public string MainPage_ConfigInfo_ListConfiguration { get; set; }
        [DataMember(Name = "mainPage_ConfigInfo_WebPartConfiguration")]
        public string MainPage_ConfigInfo_WebPartConfiguration { get; set; }
        [DataMember(Name = "mainPage_ConfigInfo_DefaultConfiguration")]
        public string MainPage_ConfigInfo_DefaultConfiguration { get; set; }
        /// <summary>
        /// Main page label and caption texts; if a lookup returns null the JSON carries null, since
        /// nothing in this class substitutes a fallback.
        /// </summary>
        [DataMember(Name = "mainPage_changeFolder_Content")]
        public string MainPage_changeFolder_Content { get; set; }
        [DataMember(Name = "mainPage_labelCaption_Content")]
        public string MainPage_labelCaption_Content { get; set; }
        [DataMember(Name = "mainPage_labelDescription_Content")]
        public string MainPage_labelDescription_Content { get; set; }
        /// <summary>
        /// The same spelling appears in the property, the JSON name and the resource key; changing
        /// it in only one of them makes the constructor look up a different key or the JSON carry a
        /// different name.
        /// </summary>
        [DataMember(Name = "mainPage_checkBoxOwerwrite_Content")]
        public string MainPage_checkBoxOwerwrite_Content { get; set; }
        [DataMember(Name = "mainPage_textBlockInfo_Text")]
        public string MainPage_textBlockInfo_Text { get; set; }
        [DataMember(Name = "mainPage_DropHere_Text")]
        public string MainPage_DropHere_Text { get; set; }
        /// <summary>
        /// Five column header texts (name, properties, size, status, type); every JSON name and
        /// resource key in this set ends in _Name.
        /// </summary>
        [DataMember(Name = "mainPage_dataGridFiles_NameHeader_Name")]
        public string MainPage_dataGridFiles_NameHeader_Name { get; set; }
        [DataMember(Name = "mainPage_dataGridFiles_PropertiesHeader_Name")]
        public string MainPage_dataGridFiles_PropertiesHeader_Name { get; set; }
        [DataMember(Name = "mainPage_dataGridFiles_SizeHeader_Name")]
        public string MainPage_dataGridFiles_SizeHeader_Name { get; set; }
        [DataMember(Name = "mainPage_dataGridFiles_StatusHeader_Name")]
        public string MainPage_dataGridFiles_StatusHeader_Name { get; set; }
        [DataMember(Name = "mainPage_dataGridFiles_TypeHeader_Name")]
        public string MainPage_dataGridFiles_TypeHeader_Name { get; set; }
        [DataMember(Name = "mainPage_labelTextInformation_Content")]
        public string MainPage_labelTextInformation_Content { get; set; }
        /// <summary>
        /// Three limit warnings. Of their exception counterparts only the max-upload one keeps its
        /// own name below; the file-size and allowed-types exception texts are stored in
        /// FileLimitReached and TypesLimitReached.
        /// </summary>
        [DataMember(Name = "mainPage_ConfigInfo_MaxFileSize_LimitWarning")]
        public string MainPage_ConfigInfo_MaxFileSize_LimitWarning { get; set; }
        [DataMember(Name = "mainPage_ConfigInfo_MaxUploadLimit_LimitWarning")]
        public string MainPage_ConfigInfo_MaxUploadLimit_LimitWarning { get; set; }
        [DataMember(Name = "mainPage_ConfigInfo_AllowedTypes_LimitWarning")]
        public string MainPage_ConfigInfo_AllowedTypes_LimitWarning { get; set; }
        [DataMember(Name = "mainPage_editBatchProperties_Content")]
        public string MainPage_editBatchProperties_Content { get; set; }
        /// <summary>
        /// Declaration order affects neither the lookup nor the JSON, because the serializer orders
        /// data members without an Order value alphabetically.
        /// </summary>
        [DataMember(Name = "mainPage_ConfigInfo_MaxUploadLimit_LimitException")]
        public string MainPage_ConfigInfo_MaxUploadLimit_LimitException { get; set; }

        /// <summary>
        /// Texts for adding a file and a folder, the last pair assigned in the constructor.
        /// </summary>
        [DataMember(Name = "mainPage_AddFile")]
        public string MainPage_AddFile { get; set; }
        [DataMember(Name = "mainPage_AddFolder")]
        public string MainPage_AddFolder { get; set; }
        /// <summary>
        /// The only property whose key is written in dotted, namespaced form rather than as an
        /// underscore name, so it is assigned on its own in the constructor.
        /// </summary>
        [DataMember(Name = "confirmUpload")]
        public string ConfirmUpload { get; set; }

        /// <summary>
        /// Filled from the ignored-files exception key, so neither the property name nor the JSON
        /// name matches the key it is read from.
        /// </summary>
        [DataMember(Name = "fileNameIgnored")]
        public string FileNameIgnored { get; set; }

        /// <summary>
        /// Filled from the blocked-types exception key. The constructor assigns it alongside the
        /// other limit messages rather than in declaration order, which makes no difference because
        /// each assignment stands alone.
        /// </summary>
        [DataMember(Name = "fileTypeBlocked")]
        public string FileTypeBlocked { get; set; }

        /// <summary>
        /// Constructor creates Locale instance with default values.
        /// </summary>
        public Locale()
        {
            // Each line resolves one key at construction time and reads no other property, so the
            // lines can be reordered freely. Every property declared above gets exactly one
            // assignment here; a property left out would serialize as null.
            this.StatusErrorText = ResourceHelper.GetLocalizedString("FileStatus_Error");
            this.StatusUploadedText = ResourceHelper.GetLocalizedString("FileStatus_Uploaded");
            this.StatusRemoveText = ResourceHelper.GetLocalizedString("FileStatus_Remove");
            this.PropertiesEditText = ResourceHelper.GetLocalizedString("FileProperties_Edit");
            this.PropertiesClearText = ResourceHelper.GetLocalizedString("FileProperties_Clear");
            // ClearButton and UploadButtonText both come from MainPage_buttonOK_ keys, one ending
            // in ContentClear and the other in ContentUpload.
            this.ClearButton = ResourceHelper.GetLocalizedString("MainPage_buttonOK_ContentClear");
            this.CloseButton = ResourceHelper.GetLocalizedString("MainPage_buttonClose");
            // The error title is read from an error-message key, and the key, not the property
            // name, decides which text appears.
            this.ErrorTitle = ResourceHelper.GetLocalizedString("MainPage_Error_ErrorMessage");
            this.BufferEmptyText = ResourceHelper.GetLocalizedString("MainPage_uploadBufferException");
            // The limit messages read keys ending in _LimitException or _Exception, covering file
            // size, file-name length, full file-name length, allowed types, blocked types and
            // ignored files, in that order.
            this.FileLimitReached = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_MaxFileSize_LimitException");
            this.FileNameLimitReached = ResourceHelper.GetLocalizedString("MaxFileLength_LimitException");
            this.FileFullNameLimitReached = ResourceHelper.GetLocalizedString("MaxFullFileLength_LimitException");
            this.TypesLimitReached = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_AllowedTypes_LimitException");
            this.FileTypeBlocked = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_BlockedTypes_Exception");
            this.FileNameIgnored = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_IgnoredFiles_Exception");
            this.FolderPageTitle = ResourceHelper.GetLocalizedString("FolderBrowserWindow_Title");
            this.FolderPageSelectedText = ResourceHelper.GetLocalizedString("FolderBrowserWindow_selectedPathLabel_Text");
            // EditPageTitle and EditAllPropertiesTitle are both read from PropertyWindow_Title, so
            // the two carry identical text unless a caller sets one of them afterwards.
            this.EditPageTitle = ResourceHelper.GetLocalizedString("PropertyWindow_Title");
            this.EditAllPropertiesTitle = ResourceHelper.GetLocalizedString("PropertyWindow_Title");
            this.UploadButtonText = ResourceHelper.GetLocalizedString("MainPage_buttonOK_ContentUpload");
            // Reupload status and button texts come from separate keys, so the status text and the
            // button label can differ.
            this.StatusReuploadText = ResourceHelper.GetLocalizedString("FileStatus_ReuploadText");
            this.ReuploadButtonText = ResourceHelper.GetLocalizedString("MainPage_buttonReupload_Text");

            this.ConfirmUpload = ResourceHelper.GetLocalizedString("Prirador.FileUploader.Upload.ConfirmUpload");

            // From here on the argument string equals the property name. A renamed property still
            // compiles, but it only finds its text if the resource key is renamed too.
            this.WebPart_RequestToOpenConfig = ResourceHelper.GetLocalizedString("WebPart_RequestToOpenConfig");
            this.MainPage_ConfigInfo_WebConfiguration = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_WebConfiguration");
            this.MainPage_ConfigInfo_ListConfiguration = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_ListConfiguration");
            this.MainPage_ConfigInfo_WebPartConfiguration = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_WebPartConfiguration");
            this.MainPage_ConfigInfo_DefaultConfiguration = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_DefaultConfiguration");
            this.MainPage_changeFolder_Content = ResourceHelper.GetLocalizedString("MainPage_changeFolder_Content");
            this.MainPage_labelCaption_Content = ResourceHelper.GetLocalizedString("MainPage_labelCaption_Content");
            this.MainPage_labelDescription_Content = ResourceHelper.GetLocalizedString("MainPage_labelDescription_Content");
            this.MainPage_checkBoxOwerwrite_Content = ResourceHelper.GetLocalizedString("MainPage_checkBoxOwerwrite_Content");
            this.MainPage_textBlockInfo_Text = ResourceHelper.GetLocalizedString("MainPage_textBlockInfo_Text");
            this.MainPage_DropHere_Text = ResourceHelper.GetLocalizedString("MainPage_DropHere_Text");
            this.MainPage_dataGridFiles_NameHeader_Name = ResourceHelper.GetLocalizedString("MainPage_dataGridFiles_NameHeader_Name");
            this.MainPage_dataGridFiles_PropertiesHeader_Name = ResourceHelper.GetLocalizedString("MainPage_dataGridFiles_PropertiesHeader_Name");
            this.MainPage_dataGridFiles_SizeHeader_Name = ResourceHelper.GetLocalizedString("MainPage_dataGridFiles_SizeHeader_Name");
            this.MainPage_dataGridFiles_StatusHeader_Name = ResourceHelper.GetLocalizedString("MainPage_dataGridFiles_StatusHeader_Name");
            this.MainPage_dataGridFiles_TypeHeader_Name = ResourceHelper.GetLocalizedString("MainPage_dataGridFiles_TypeHeader_Name");
            this.MainPage_labelTextInformation_Content = ResourceHelper.GetLocalizedString("MainPage_labelTextInformation_Content");
            this.MainPage_ConfigInfo_MaxFileSize_LimitWarning = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_MaxFileSize_LimitWarning");
            this.MainPage_ConfigInfo_MaxUploadLimit_LimitWarning = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_MaxUploadLimit_LimitWarning");
            this.MainPage_ConfigInfo_AllowedTypes_LimitWarning = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_AllowedTypes_LimitWarning");
            this.MainPage_editBatchProperties_Content = ResourceHelper.GetLocalizedString("MainPage_editBatchProperties_Content");
            this.MainPage_ConfigInfo_MaxUploadLimit_LimitException = ResourceHelper.GetLocalizedString("MainPage_ConfigInfo_MaxUploadLimit_LimitException");
            this.MainPage_AddFile = ResourceHelper.GetLocalizedString("MainPage_AddFile");
            // ConfirmUpload, FileTypeBlocked and FileNameIgnored are declared after these
            // properties but were already assigned earlier in the constructor.
            this.MainPage_AddFolder = ResourceHelper.GetLocalizedString("MainPage_AddFolder");

        }
    }
}
