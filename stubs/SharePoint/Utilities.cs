// Part of the SharePoint 2013 stand-in: resource strings read from the project's .resx files in
// the site's Resources folder, redirects through HttpResponse, HTML encoding.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags { Default = 0, Static = 1, Trusted = 2, RelativeToLayoutsPage = 4 }

    public static class SPUtility
    {
        private static readonly Dictionary<string, Dictionary<string, string>> files = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Resolves "$Resources:File,Key" from File.culture.resx, then File.resx; an unknown key comes back as given.</summary>
        public static string GetLocalizedString(string source, string defaultResourceFile, uint language)
        {
            if (source == null || !source.StartsWith("$Resources:")) return source;
            var spec = source.Substring("$Resources:".Length).Split(new[] { ',' }, 2);
            var file = spec.Length == 2 ? spec[0] : defaultResourceFile;
            var key = spec[spec.Length - 1];
            string name = null;
            try { name = CultureInfo.GetCultureInfo((int)language).Name; } catch (CultureNotFoundException) { }
            string value;
            foreach (var candidate in new[] { file + "." + name, file })
                if (Read(candidate).TryGetValue(key, out value)) return value;
            return source;
        }

        private static Dictionary<string, string> Read(string name)
        {
            lock (files)
            {
                Dictionary<string, string> values;
                if (!files.TryGetValue(name, out values))
                {
                    values = new Dictionary<string, string>();
                    var path = new[] { Store.SiteRoot, AppDomain.CurrentDomain.BaseDirectory }
                        .Select(d => Path.Combine(d, "Resources", name + ".resx")).FirstOrDefault(File.Exists);
                    if (path != null)
                        foreach (var data in XDocument.Load(path).Root.Elements("data"))
                            values[(string)data.Attribute("name")] = (string)data.Element("value");
                    files[name] = values;
                }
                return values;
            }
        }

        /// <summary>
        /// The flags are ignored here and url goes to Response.Redirect as given, so
        /// RelativeToLayoutsPage does not resolve it under the layouts folder as SharePoint does.
        /// </summary>
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            context.Response.Redirect(url, true);
            return true;
        }
    }

    public static class SPHttpUtility
    {
        public static string HtmlEncode(string html) { return HttpUtility.HtmlEncode(html); }
    }
}
