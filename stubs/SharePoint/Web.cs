// Part of the SharePoint 2013 stand-in: web, users and groups, and the list collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPWeb : IDisposable
    {
        internal readonly List<SPUser> Users = new List<SPUser>();
        private readonly string defaultUser;

        internal SPWeb(SPSite site, XElement x)
        {
            Site = site;
            ID = new Guid(Store.Attr(x, "id"));
            Title = Store.Attr(x, "title");
            Language = uint.Parse(Store.Attr(x, "language", "1033"));
            defaultUser = Store.Attr(x, "defaultUser");
            Lists = new SPListCollection(this);
            Groups = new SPGroupCollection();
            foreach (var u in x.Elements("User"))
                Users.Add(new SPUser(int.Parse(Store.Attr(u, "id")), Store.Attr(u, "login"), Store.Attr(u, "name")));
            foreach (var g in x.Elements("Group"))
            {
                var group = new SPGroup(int.Parse(Store.Attr(g, "id")), Store.Attr(g, "name"));
                group.Members.AddRange(Store.Attr(g, "members", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(m => Users.First(u => u.ID == int.Parse(m))));
                Groups.Items.Add(group);
            }
            foreach (var g in x.Elements("Group"))
            {
                var owner = Store.Attr(g, "owner");
                if (owner != null)
                    Groups[Store.Attr(g, "name")].Owner = (SPPrincipal)Users.FirstOrDefault(u => u.Name == owner) ?? Groups[owner];
            }
        }

        internal void LoadLists(XElement x)
        {
            foreach (var l in x.Elements("List"))
                Lists.Items.Add(new SPList(this, l));
            foreach (var list in Lists.Items)
                list.LoadItems(x.Elements("List").First(l => new Guid(Store.Attr(l, "id")) == list.ID));
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public uint Language { get; private set; }
        public SPSite Site { get; private set; }
        public SPListCollection Lists { get; private set; }
        public SPGroupCollection Groups { get; private set; }

        /// <summary>The address the current request came in on, or this machine's when there is none.</summary>
        public string Url
        {
            get
            {
                var http = HttpContext.Current;
                // This stub gives only the scheme and host of the current request, or a fixed
                // local address. SharePoint's SPWeb.Url is the web's full address, path included.
                return http == null ? "http://127.0.0.1" : http.Request.Url.GetLeftPart(UriPartial.Authority);
            }
        }

        /// <summary>The signed-in user of the request, else the site's default user; the system account when elevated.</summary>
        public SPUser CurrentUser
        {
            get
            {
                if (SPSecurity.Elevated) return new SPUser(1073741823, "SHAREPOINT\\system", "System Account");
                var http = HttpContext.Current;
                var name = http != null && http.User != null && http.User.Identity.IsAuthenticated ? http.User.Identity.Name : defaultUser;
                return EnsureUser(name);
            }
        }

        /// <summary>Finds a user by login, claims login or display name, adding an unknown login as a new user.</summary>
        public SPUser EnsureUser(string logonName)
        {
            if (string.IsNullOrEmpty(logonName)) throw new ArgumentNullException("logonName");
            lock (Users)
            {
                var user = Users.FirstOrDefault(u => string.Equals(u.LoginName, logonName, StringComparison.OrdinalIgnoreCase)
                    || u.LoginName.EndsWith("|" + logonName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(u.Name, logonName, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    // This stub turns an unknown login into a new user with the next id.
                    // SharePoint resolves the name against its directory and throws when it
                    // cannot.
                    user = new SPUser(Users.Max(u => u.ID) + 1, logonName, logonName);
                    Users.Add(user);
                }
                return user;
            }
        }

        internal SPUser GetUser(int id) { return Users.FirstOrDefault(u => u.ID == id); }

        public SPFolder GetFolder(string strUrl)
        {
            var url = SPFolder.Normalize(strUrl);
            foreach (var list in Lists.Items)
            {
                var folder = list.AllFolders().FirstOrDefault(f => string.Equals(f.ServerRelativeUrl, url, StringComparison.OrdinalIgnoreCase));
                if (folder != null) return folder;
            }
            return new SPFolder(null, url);
        }

        public SPFile GetFile(string strUrl)
        {
            var url = SPFolder.Normalize(strUrl);
            var folder = GetFolder(url.Substring(0, url.LastIndexOf('/')));
            // A missing folder gives null here, whereas SharePoint's GetFile returns an SPFile
            // whose Exists is false.
            return folder.Exists ? folder.Files[url.Substring(url.LastIndexOf('/') + 1)] : null;
        }

        /// <summary>
        /// Does nothing here, whereas SharePoint's SPWeb.Dispose releases the web's resources.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class SPPrincipal
    {
        protected SPPrincipal(int id, string name) { ID = id; Name = name; }
        public int ID { get; private set; }
        public string Name { get; private set; }
    }

    public class SPUser : SPPrincipal
    {
        internal SPUser(int id, string login, string name) : base(id, name) { LoginName = login; }
        public string LoginName { get; private set; }
    }

    public class SPGroup : SPPrincipal
    {
        internal readonly List<SPUser> Members = new List<SPUser>();
        internal SPGroup(int id, string name) : base(id, name) { }
        public SPPrincipal Owner { get; internal set; }

        public bool ContainsCurrentUser
        {
            get
            {
                var user = SPContext.Current != null ? SPContext.Current.Web.CurrentUser : Store.Site.RootWeb.CurrentUser;
                return Members.Any(m => m.ID == user.ID);
            }
        }
    }

    public class SPGroupCollection : IEnumerable
    {
        internal readonly List<SPGroup> Items = new List<SPGroup>();

        public SPGroup this[string name]
        {
            get
            {
                var group = Items.FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
                if (group == null) throw new SPException("Group cannot be found.");
                return group;
            }
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPListCollection : IEnumerable
    {
        internal readonly List<SPList> Items = new List<SPList>();
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web) { this.web = web; }

        internal SPList TryGet(Guid id) { lock (Items) return Items.FirstOrDefault(l => l.ID == id); }

        public SPList this[Guid id]
        {
            get
            {
                var list = TryGet(id);
                if (list == null) throw new SPException("List does not exist. The page you selected contains a list that does not exist.");
                return list;
            }
        }

        public SPList TryGetList(string listTitle)
        {
            lock (Items) return Items.FirstOrDefault(l => string.Equals(l.Title, listTitle, StringComparison.OrdinalIgnoreCase));
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            var x = new XElement("List", new XAttribute("id", Guid.NewGuid()), new XAttribute("title", title),
                new XAttribute("template", (int)templateType), new XAttribute("url", "Lists/" + title));
            var list = new SPList(web, x);
            lock (Items) Items.Add(list);
            return list.ID;
        }

        public IEnumerator GetEnumerator() { lock (Items) return Items.ToList().GetEnumerator(); }
    }
}
