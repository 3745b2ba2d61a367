// Stand-in for SharePoint 2013's server object model (Microsoft.SharePoint, 15.0.0.0): the farm,
// site, web, lists and term store live in memory, loaded once per process from site.xml beside
// this assembly (or in the site's bin folder). Only the members this project calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;

namespace Microsoft.SharePoint
{
    internal static class Store
    {
        private static readonly object sync = new object();
        private static SPFarm farm;
        private static SPSite site;

        internal static SPFarm Farm { get { Load(); return farm; } }
        internal static SPSite Site { get { Load(); return site; } }

        /// <summary>The folder that holds the site: the web application's own when hosted.</summary>
        internal static string SiteRoot
        {
            get
            {
                var configured = Environment.GetEnvironmentVariable("SP_SITE_PATH");
                if (!string.IsNullOrEmpty(configured)) return configured;
                return System.Web.Hosting.HostingEnvironment.IsHosted ? HttpRuntime.AppDomainAppPath : AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        private static void Load()
        {
            lock (sync)
            {
                if (site != null) return;
                var path = new[] { typeof(Store).Assembly.Location, new Uri(typeof(Store).Assembly.CodeBase).LocalPath }
                    .Select(p => Path.Combine(Path.GetDirectoryName(p), "site.xml")).First(File.Exists);
                var doc = XDocument.Load(path);
                var root = doc.Root;
                farm = new SPFarm();
                foreach (var s in root.Elements("Server"))
                    farm.Servers.Add(new SPServer(new Guid((string)s.Attribute("id")), (string)s.Attribute("name")));
                var xs = root.Element("Site");
                site = new SPSite(new Guid((string)xs.Attribute("id")), null);
                var web = new SPWeb(site, xs.Element("Web"));
                site.SetRootWeb(web);
                foreach (var xt in xs.Elements("TermStore"))
                    TermStore.All.Add(new TermStore(xt));
                web.LoadLists(xs.Element("Web"));
            }
        }

        internal static string Attr(XElement e, string name, string fallback = null)
        {
            var a = e.Attribute(name);
            return a == null ? fallback : a.Value;
        }
    }

    public sealed class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        [ThreadStatic] internal static bool Elevated;

        /// <summary>Runs the code as the system account; CurrentUser reads as that account meanwhile.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated code)
        {
            var was = Elevated;
            Elevated = true;
            try { code(); } finally { Elevated = was; }
        }
    }

    public class SPSite : IDisposable
    {
        private SPWeb rootWeb;

        internal SPSite(Guid id, SPWeb web) { ID = id; rootWeb = web; }

        /// <summary>Opens the site collection with this ID again.</summary>
        public SPSite(Guid id)
        {
            // Unlike SharePoint, every SPSite here gives back the one shared in-memory root web,
            // so changes made through one site object show through all of them.
            if (Store.Site.ID != id) throw new FileNotFoundException("The site " + id + " could not be found.");
            ID = id;
            rootWeb = Store.Site.RootWeb;
        }

        internal void SetRootWeb(SPWeb web) { rootWeb = web; }
        public Guid ID { get; private set; }
        public SPWeb RootWeb { get { return rootWeb; } }
        /// <summary>
        /// Dispose does nothing in this stub, whereas SharePoint's SPSite.Dispose closes the site
        /// collection and frees its unmanaged resources.
        /// </summary>
        public void Dispose() { }
    }

    public class SPContext
    {
        private readonly Guid listId;
        private readonly int itemId;

        private SPContext(SPWeb web, Guid listId, int itemId) { Web = web; this.listId = listId; this.itemId = itemId; }

        /// <summary>The context of the current request; List and ListItem come from its List and ID parameters.</summary>
        public static SPContext Current
        {
            get
            {
                var http = HttpContext.Current;
                if (http == null) return null;
                var ctx = http.Items["SPContext"] as SPContext;
                if (ctx == null)
                {
                    Guid list;
                    int id;
                    Guid.TryParse(http.Request.QueryString["List"], out list);
                    int.TryParse(http.Request.QueryString["ID"], out id);
                    ctx = new SPContext(Store.Site.RootWeb, list, id);
                    http.Items["SPContext"] = ctx;
                }
                return ctx;
            }
        }

        public static SPContext GetContext(HttpContext context, Guid viewId, Guid listId, SPWeb web)
        {
            return new SPContext(web, listId, 0);
        }

        public SPWeb Web { get; private set; }
        public SPSite Site { get { return Web.Site; } }
        public SPList List { get { return listId == Guid.Empty ? null : Web.Lists.TryGet(listId); } }

        public SPListItem ListItem
        {
            get
            {
                var list = List;
                return list == null || itemId == 0 ? null : list.Items.FirstOrDefault(i => i.ID == itemId);
            }
        }
    }
}
