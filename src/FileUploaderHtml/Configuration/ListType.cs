namespace FileUploaderHtml.Configuration
{
    /// <summary>
    /// Kinds of list an uploader setting can be allowed for; AllowedListTypes keys on the names.
    /// </summary>
    public enum ListType
    {
        All,
        Generic,
        Library,
        Tasks,
        Calendar
    }
}
