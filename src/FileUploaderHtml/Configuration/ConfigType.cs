namespace FileUploaderHtml.Configuration
{
    /// <summary>
    /// Source of an uploader configuration.
    /// </summary>
    public enum ConfigType
    {
        /// <summary>
        /// Values are explicit, so any stored number keeps its meaning if members are reordered.
        /// </summary>
        Default = 0,
        Parent = 1,
        Own = 2,
        WebPart = 3
    }
}
