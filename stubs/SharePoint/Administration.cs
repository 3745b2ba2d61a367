// Part of the SharePoint 2013 stand-in: the farm, its servers and property bags, the content
// service's web.config modifications (applied to the running site's web.config) and traces,
// which go to standard error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        internal SPFarm() { Properties = new Hashtable(); Servers = new List<SPServer>(); }
        public static SPFarm Local { get { return Store.Farm; } }
        public Hashtable Properties { get; private set; }
        public List<SPServer> Servers { get; private set; }
        public void Update() { }
    }

    public class SPServer
    {
        internal SPServer(Guid id, string name) { Id = id; Name = name; Properties = new Hashtable(); }
        public static SPServer Local { get { return SPFarm.Local.Servers[0]; } }
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public Hashtable Properties { get; private set; }
        public void Update() { }
    }

    public class SPWebConfigModification
    {
        public enum SPWebConfigModificationType { EnsureChildNode = 0, EnsureAttribute = 1, EnsureSection = 2 }

        public SPWebConfigModification(string name, string path) { Name = name; Path = path; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Owner { get; set; }
        public uint Sequence { get; set; }
        public string Value { get; set; }
        public SPWebConfigModificationType Type { get; set; }
    }

    public class SPWebService
    {
        private static readonly SPWebService content = new SPWebService();
        private SPWebService() { WebConfigModifications = new Collection<SPWebConfigModification>(); }
        public static SPWebService ContentService { get { return content; } }
        public Collection<SPWebConfigModification> WebConfigModifications { get; private set; }
        public void Update() { }

        /// <summary>Writes each modification into the site's web.config.</summary>
        public void ApplyWebConfigModifications()
        {
            var file = System.IO.Path.Combine(Store.SiteRoot, "web.config");
            var doc = new XmlDocument();
            doc.Load(file);
            foreach (var mod in WebConfigModifications.OrderBy(m => m.Sequence))
            {
                var node = EnsurePath(doc, mod.Path);
                if (mod.Type == SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute)
                    ((XmlElement)node).SetAttribute(mod.Name, mod.Value);
                else if (node.SelectSingleNode(mod.Name) == null)
                {
                    var fragment = doc.CreateDocumentFragment();
                    fragment.InnerXml = mod.Type == SPWebConfigModification.SPWebConfigModificationType.EnsureSection ? "<" + mod.Name + "/>" : mod.Value;
                    node.AppendChild(fragment);
                }
            }
            doc.Save(file);
        }

        private static XmlNode EnsurePath(XmlDocument doc, string path)
        {
            XmlNode node = doc;
            foreach (var part in path.Split('/'))
                node = node.SelectSingleNode(part) ?? node.AppendChild(doc.CreateElement(part));
            return node;
        }
    }

    public enum TraceSeverity { None = 0, Verbose = 5, Medium = 50, Monitorable = 15, High = 20, Unexpected = 10 }
    public enum EventSeverity { None = 0, Information = 80, Warning = 50, Error = 40 }

    public class SPDiagnosticsCategory
    {
        public SPDiagnosticsCategory(string name, TraceSeverity traceDefault, EventSeverity eventDefault) { Name = name; }
        public string Name { get; private set; }
    }

    public class SPDiagnosticsService
    {
        private static readonly SPDiagnosticsService local = new SPDiagnosticsService();
        public static SPDiagnosticsService Local { get { return local; } }

        public void WriteTrace(uint id, SPDiagnosticsCategory category, TraceSeverity severity, string output, params object[] data)
        {
            Console.Error.WriteLine("{0:u} {1} {2}: {3}", DateTime.Now, category.Name, severity, data == null || data.Length == 0 ? output : string.Format(output, data));
        }
    }
}
