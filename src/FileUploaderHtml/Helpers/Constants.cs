/*
 * Holds fixed control and page paths plus script descriptors built once in the static constructor.
 * A script's path gets a "?v=<version>" suffix only for the product's own scripts, and the vendor
 * scripts get none. Version is read from the product manager and trimmed before the suffix is
 * built, so _salt must be set before the scripts that use it are created.
 */
using Prirador.Licensing;
using System.Linq;
using System;

namespace FileUploaderHtml.Helpers
{
    public class VScript
    {
        public string Name { get; private set; }
        public string Path { get; private set; }

        public VScript(string fileName, string subpath = "", string salt = "")
        {
            Name = string.Format("VFU.{0}", fileName);
            // Path is the scripts folder, then subpath, file name and salt. Example:
            // ("uploaderApp.min.js", "", "?v=1.2.3") gives
            // "/_layouts/15/FileUploaderHtml/Scripts/uploaderApp.min.js?v=1.2.3". Name, such as
            // "VFU.uploaderApp.min.js", is the key used when the page registers the include.
            Path = string.Format("/_layouts/15/FileUploaderHtml/Scripts/{1}{0}{2}", fileName, subpath, salt);
        }
    }

    internal static class Constants
    {
        /// <summary>
        /// File Uploader Control relative path
        /// </summary>
        internal const string UploaderControlPath = @"/_controltemplates/15/FileUploaderHtml/FileUploaderControl.ascx";

        /// <summary>
        /// Custom Edit Item Control relative path
        /// </summary>
        internal const string ItemEditControlPath = @"/_controltemplates/15/FileUploaderHtml/EditItemControl.ascx";

        /// <summary>
        /// Fields Picker Control relative path
        /// </summary>
        internal const string FieldPickerControlPath = @"/_controltemplates/15/FileUploaderHtml/FieldsPicker.ascx";

        /// <summary>
        /// Url generation page relative path 
        /// </summary>
        internal const string GenerateQueryStringPath = @"/_layouts/15/FileUploaderHtml/Pages/QueryStringGenerator.aspx";

        /// <summary>
        /// Extencion version
        /// </summary>
        internal static string Version { get; private set; }
        static string _salt = "";
        internal static VScript AngularJS { get; private set; }
        internal static VScript AngularSanitizeJS { get; private set; }
        internal static VScript JQueryJS { get; private set; }
        internal static VScript UploaderJS { get; private set; }
        internal static VScript EditItemJS { get; private set; }

        /// <summary>
        /// Get Available field parameter name
        /// </summary>
        internal static string AvailableFieldQueryParameterName = "fields";

        /// <summary>
        /// Virtofilter key for ashx registratoion
        /// </summary>
        internal static string FarmKey = "a88bde9a-bb8e-44f7-a9fb-64642e90ae48";

        /// <summary>
        /// web key for ashx registratoion
        /// </summary>
        internal static string WebKey = Guid.Empty.ToString();

        internal const string InvalidLookupFieldType = "InvalidLookup";
        internal const string InvalidMultiLookupFieldType = "InvalidLookupMulti";

        static Constants()
        {
            Version = ProductManager.GetProductVersion();

            //drop release build info
            if (Version.Count(c => c == '.') > 2 && Version.EndsWith(".0") )
            {
                Version = Version.Substring(0, Version.Length - 2);
            }

            // Built after trimming so the version suffix carries the shortened version.
            _salt = string.Format("?v={0}", Version);
            // The vendor libraries get no salt, so their paths stay the same across product
            // versions.
            AngularJS = new VScript("angular.min.js", "vendor/");
            AngularSanitizeJS = new VScript("angular-sanitize.min.js", "vendor/");
            JQueryJS = new VScript("jquery-3.6.0.min.js", "vendor/");
            EditItemJS = new VScript("priradorEditItem.js", "", _salt);
            UploaderJS = new VScript("uploaderApp.min.js", "", _salt);
        }
    }
}
