/*
 * Builds one deployed site per test collection and lets tests reach it with no network. The
 * constructor lays the site out in a fresh temp folder, sets SP_SITE_PATH and TZ, deploys, then
 * starts an ASP.NET application host whose Agent serves requests in that domain. Get, Post,
 * PostForm and Upload all build a request and hand it to Agent.Process through Send. Response
 * copies the answer and can extract hidden inputs for the next form post.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Hosting;
using Xunit;

namespace FileUploaderHtml.Tests
{
    /// <summary>
    /// Lays out and deploys the site as the host does, then serves requests in its ASP.NET domain.
    /// </summary>
    public class SiteFixture
    {
        /// <summary>
        /// Fixed ids of the site and its lists, from which the tests build URLs and config keys.
        /// </summary>
        public const string SiteId = "5a3f1c2e-8d4b-4e6a-9c7f-1b2d3e4f5a60";
        public const string Documents = "d1a2b3c4-0001-4000-8000-000000000001";
        public const string Videos = "d1a2b3c4-0002-4000-8000-000000000002";
        public const string Projects = "d1a2b3c4-0003-4000-8000-000000000003";
        public const string Contracts = "d1a2b3c4-0004-4000-8000-000000000004";

        public SiteFixture()
        {
            SitePath = Path.Combine(Path.GetTempPath(), "fileuploaderhtml-tests-" + Guid.NewGuid().ToString("N"));
            var source = Host.Program.FindSource();
            Host.Program.LayOut(source, SitePath);
            // The site is laid out first so that SP_SITE_PATH points at a complete folder before
            // Deploy runs.
            Environment.SetEnvironmentVariable("SP_SITE_PATH", SitePath);
            // A server five hours behind UTC, so dates sent in UTC show whether they are converted.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
            Host.Program.Deploy(source);
            // CreateApplicationHost creates Agent inside a new ASP.NET domain rooted at the site
            // folder, so calls on it run in that domain.
            Agent = (Agent)ApplicationHost.CreateApplicationHost(typeof(Agent), "/", SitePath);
        }

        public string SitePath { get; private set; }
        public Agent Agent { get; private set; }

        public Response Get(string url) { return Send("GET", url, null, null); }

        public Response Post(string url, string body, string contentType = "application/json")
        {
            return Send("POST", url, Encoding.UTF8.GetBytes(body), contentType);
        }

        /// <summary>
        /// Splits the URL at the first ? into path and query, and always sends a fixed Host header.
        /// Content-Type and Content-Length are added only when given, and a null body is sent as
        /// empty bytes.
        /// </summary>
        public Response Send(string method, string url, byte[] body, string contentType)
        {
            var parts = url.Split(new[] { '?' }, 2);
            var headers = new Dictionary<string, string> { { "Host", "127.0.0.1:8080" } };
            if (contentType != null) headers["Content-Type"] = contentType;
            if (body != null) headers["Content-Length"] = body.Length.ToString();
            var answer = Agent.Process(method, parts[0], parts.Length > 1 ? parts[1] : string.Empty, headers, body ?? new byte[0]);
            return new Response(answer);
        }

        /// <summary>Posts a form, as a browser does, with the fields of the page's last answer.</summary>
        public Response PostForm(string url, Response page, params string[] fields)
        {
            var form = page.HiddenFields();
            // Fields come as name, value pairs that override same-named hidden inputs; a trailing
            // unpaired name is ignored.
            for (var i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            // Names and values are percent-escaped, which form URL encoding needs for the $ and |
            // used in control names and values.
            var body = string.Join("&", form.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            return Post(url, body, "application/x-www-form-urlencoded");
        }

        public Response Upload(string folder, string fileName, string content, bool overwrite, string contentType = "text/plain")
        {
            var form = new MultipartFormDataContent();
            var file = new ByteArrayContent(Encoding.UTF8.GetBytes(content));
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
            form.Add(file, "file", fileName);
            form.Add(new StringContent(folder), "folder");
            form.Add(new StringContent(fileName), "fileName");
            form.Add(new StringContent(overwrite ? "true" : "false"), "overwrite");
            // The multipart body carries the file plus folder, fileName and overwrite fields. Its
            // content type includes the generated boundary, so it is passed on unchanged.
            return Send("POST", "/_layouts/15/FileUploaderHtml/Api/Upload.ashx", form.ReadAsByteArrayAsync().Result, form.Headers.ContentType.ToString());
        }
    }

    public class Response
    {
        public Response(Host.Answer answer)
        {
            Status = answer.Status;
            // ToDictionary throws on a repeated header name, so each name must be unique.
            Headers = answer.Headers.ToDictionary(h => h.Key, h => h.Value);
            Text = Encoding.UTF8.GetString(answer.Body);
        }

        public int Status { get; private set; }
        public Dictionary<string, string> Headers { get; private set; }
        public string Text { get; private set; }

        public Dictionary<string, string> HiddenFields()
        {
            // Matches only hidden inputs whose attributes come in the order type, name, id, value.
            // Values are HTML-decoded so they post back as the page meant them, and a repeated
            // name would throw in ToDictionary.
            return System.Text.RegularExpressions.Regex.Matches(Text, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<System.Text.RegularExpressions.Match>()
                .ToDictionary(m => m.Groups[1].Value, m => System.Web.HttpUtility.HtmlDecode(m.Groups[2].Value));
        }
    }

    /// <summary>Runs in the site's ASP.NET domain: serves requests and runs static test code there.</summary>
    public class Agent : Host.Worker
    {
        /// <summary>
        /// The delegate is called inside the site domain, which is why in-site test code is written
        /// as static methods such as those in InSite.
        /// </summary>
        public string Run(Func<string, string> code, string argument) { return code(argument); }
    }

    /// <summary>
    /// Every class marked [Collection("site")] shares this one fixture instance.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
