// Part of the SharePoint 2013 stand-in: lists, content types, fields, items, folders and files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public enum SPFieldType { Invalid = 0, Integer = 1, Text = 2, Note = 3, DateTime = 4, Counter = 5, Choice = 6, Lookup = 7, Boolean = 8, Number = 9, Computed = 12, MultiChoice = 15, File = 18, Attachments = 19, User = 20, ContentTypeId = 25 }
    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101, Events = 106, Tasks = 107, PictureLibrary = 109, WebPageLibrary = 119, GanttTasks = 150, TasksWithTimelineAndHierarchy = 171, MySiteDocumentLibrary = 700, AdminTasks = 1200 }
    public enum SPBaseType { GenericList = 0, DocumentLibrary = 1 }
    public enum SPCheckinType { MinorCheckIn = 0, MajorCheckIn = 1, OverwriteCheckIn = 2 }
    public enum SPRichTextMode { Compatible = 0, FullHtml = 1, HtmlAsXml = 2 }

    public static class SPBuiltInFieldId
    {
        public static readonly Guid ID = new Guid("1d22ea11-1e32-424e-89ab-9fedbadb6ce1");
        public static readonly Guid Title = new Guid("fa564e0f-0c70-4ab9-b863-0177e6ddd247");
        public static readonly Guid ContentType = new Guid("c042a256-787d-4a6f-8a8a-cf6ab767f12d");
        public static readonly Guid ContentTypeId = new Guid("03e45e84-1992-4d42-9116-26f756012634");
        public static readonly Guid FileLeafRef = new Guid("8553196d-ec8d-4564-9861-3dbe931050c8");
        public static readonly Guid Attachments = new Guid("67df98f4-9dec-48ff-a553-29bece9c5bf4");
    }

    public class SPView
    {
        internal SPView(Guid id) { ID = id; }
        public Guid ID { get; private set; }
    }

    /// <summary>A stored list row: its values, and for libraries its file.</summary>
    internal class Row
    {
        internal int Id;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal readonly Dictionary<string, byte[]> Attachments = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        internal string FolderUrl;
        internal string FileName;
        internal byte[] Content;
        internal SPUser CheckedOutBy;
    }

    public class SPList
    {
        internal readonly List<Row> Rows = new List<Row>();
        internal readonly List<string> FolderUrls = new List<string>();
        /// <summary>ID, ContentType, ContentTypeId, Title and FileLeafRef or Attachments come first in every list.</summary>
        internal const int BuiltInFieldCount = 5;
        private int nextId = 1;

        internal SPList(SPWeb web, XElement x)
        {
            ParentWeb = web;
            ID = new Guid(Store.Attr(x, "id"));
            Title = Store.Attr(x, "title");
            BaseTemplate = (SPListTemplateType)int.Parse(Store.Attr(x, "template", "100"));
            Hidden = Store.Attr(x, "hidden") == "true";
            ForceCheckout = Store.Attr(x, "forceCheckout") == "true";
            var library = BaseTemplate == SPListTemplateType.DocumentLibrary || BaseTemplate == SPListTemplateType.PictureLibrary;
            BaseType = library ? SPBaseType.DocumentLibrary : SPBaseType.GenericList;
            RootFolder = new SPFolder(this, "/" + Store.Attr(x, "url", Title));
            FolderUrls.Add(RootFolder.ServerRelativeUrl);
            DefaultView = new SPView(Guid.NewGuid());

            var fields = new List<SPField>
            {
                new SPField(this, SPBuiltInFieldId.ID, "ID", "ID", "Counter") { ReadOnlyField = true },
                new SPField(this, SPBuiltInFieldId.ContentType, "ContentType", "Content Type", "Computed"),
                new SPField(this, SPBuiltInFieldId.ContentTypeId, "ContentTypeId", "Content Type ID", "ContentTypeId") { Hidden = true },
                new SPField(this, SPBuiltInFieldId.Title, "Title", "Title", "Text") { Required = !library },
                library ? new SPField(this, SPBuiltInFieldId.FileLeafRef, "FileLeafRef", "Name", "File") { Required = true }
                        : new SPField(this, SPBuiltInFieldId.Attachments, "Attachments", "Attachments", "Attachments")
            };
            fields.AddRange(x.Elements("Field").Select(f => SPField.Create(this, f)));
            Fields = new SPFieldCollection(fields);

            var cts = x.Elements("ContentType").ToList();
            ContentTypes = new SPContentTypeCollection();
            if (cts.Count == 0)
                ContentTypes.Items.Add(new SPContentType(this, library ? "0x0101" : "0x01", library ? "Document" : "Item", false, Fields.Items.Select(f => f.InternalName)));
            foreach (var ct in cts)
                ContentTypes.Items.Add(new SPContentType(this, Store.Attr(ct, "id"), Store.Attr(ct, "name"), Store.Attr(ct, "hidden") == "true",
                    Fields.Items.Take(BuiltInFieldCount).Select(f => f.InternalName).Concat(Store.Attr(ct, "fields", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))));
        }

        internal void LoadItems(XElement x)
        {
            foreach (var f in x.Elements("Folder"))
                FolderUrls.Add(RootFolder.ServerRelativeUrl + "/" + Store.Attr(f, "url"));
            foreach (var e in x.Elements("Item").Concat(x.Elements("File")))
            {
                var row = NewRow();
                row.Values["ContentTypeId"] = Store.Attr(e, "contentType", ContentTypes.Items[0].Id.ToString());
                foreach (var v in e.Elements("Value"))
                    row.Values[Store.Attr(v, "name")] = Fields.GetFieldByInternalName(Store.Attr(v, "name")).Type == SPFieldType.DateTime ? (object)DateTime.Parse(v.Value) : v.Value;
                foreach (var a in e.Elements("Attachment"))
                    row.Attachments[Store.Attr(a, "name")] = Encoding.UTF8.GetBytes(a.Value);
                if (e.Name == "File")
                {
                    var folder = Store.Attr(e, "folder");
                    row.FolderUrl = RootFolder.ServerRelativeUrl + (folder == null ? "" : "/" + folder);
                    row.FileName = Store.Attr(e, "name");
                    row.Values["FileLeafRef"] = row.FileName;
                    row.Content = Encoding.UTF8.GetBytes(Store.Attr(e, "content", ""));
                }
            }
        }

        internal Row NewRow()
        {
            lock (Rows)
            {
                var row = new Row { Id = nextId++ };
                Rows.Add(row);
                return row;
            }
        }

        internal IEnumerable<SPFolder> AllFolders() { return FolderUrls.Select(u => new SPFolder(this, u)); }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public bool Hidden { get; set; }
        public bool ForceCheckout { get; set; }
        public SPListTemplateType BaseTemplate { get; private set; }
        public SPBaseType BaseType { get; private set; }
        public SPWeb ParentWeb { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public SPFolder RootFolder { get; private set; }
        public SPView DefaultView { get; private set; }
        public SPListItemCollection Items { get { lock (Rows) return new SPListItemCollection(this, Rows.Where(r => r.FileName != null || BaseType == SPBaseType.GenericList).ToList()); } }

        public SPListItem GetItemById(int id)
        {
            lock (Rows)
            {
                var row = Rows.FirstOrDefault(r => r.Id == id);
                if (row == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
                return new SPListItem(this, row);
            }
        }

        public void Update() { }
    }

    public class SPListItemCollection : IEnumerable<SPListItem>
    {
        private readonly SPList list;
        private readonly List<Row> rows;

        internal SPListItemCollection(SPList list, List<Row> rows) { this.list = list; this.rows = rows; }

        public int Count { get { return rows.Count; } }

        /// <summary>A new item, stored with its ID on Update.</summary>
        public SPListItem Add() { return new SPListItem(list, null); }

        public IEnumerator<SPListItem> GetEnumerator() { return rows.Select(r => new SPListItem(list, r)).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>An item read from its list: values set on it are stored by Update or SystemUpdate.</summary>
    public class SPListItem
    {
        private Row row;
        private readonly Dictionary<string, object> pending = new Dictionary<string, object>();

        internal SPListItem(SPList list, Row row) { ParentList = list; this.row = row; }

        public SPList ParentList { get; private set; }
        public int ID { get { return row == null ? 0 : row.Id; } }
        public SPFieldCollection Fields { get { return ParentList.Fields; } }
        public SPAttachmentCollection Attachments { get { return new SPAttachmentCollection(row); } }
        public SPFile File { get { return row == null || row.FileName == null ? null : new SPFile(ParentList, row); } }

        public SPContentType ContentType
        {
            get { return ParentList.ContentTypes[new SPContentTypeId(Convert.ToString(this["ContentTypeId"]))] ?? ParentList.ContentTypes.Items[0]; }
        }

        public object this[string fieldName]
        {
            get
            {
                var field = Fields.Find(fieldName);
                if (field == null) throw new ArgumentException("Value does not fall within the expected range.");
                if (field.InternalName == "ID") return ID;
                if (field.InternalName == "ContentType") return ContentType.Name;
                object value;
                if (pending.TryGetValue(field.InternalName, out value)) return value;
                return row != null && row.Values.TryGetValue(field.InternalName, out value) ? value : null;
            }
            set
            {
                var field = Fields.Find(fieldName);
                if (field == null || field.ReadOnlyField) throw new ArgumentException("Column '" + fieldName + "' does not exist or is read only.");
                if (field.InternalName == "ContentTypeId" && ParentList.ContentTypes[new SPContentTypeId(Convert.ToString(value))] == null)
                    throw new SPException("The content type " + value + " is not in the list.");
                pending[field.InternalName] = value is SPContentTypeId ? value.ToString() : value;
            }
        }

        public void Update()
        {
            if (row == null)
            {
                row = ParentList.NewRow();
                if (!pending.ContainsKey("ContentTypeId")) row.Values["ContentTypeId"] = ParentList.ContentTypes.Items[0].Id.ToString();
            }
            lock (row)
                foreach (var p in pending) row.Values[p.Key] = p.Value;
            pending.Clear();
        }

        public void SystemUpdate(bool incrementListItemVersion) { Update(); }

        public void Delete()
        {
            lock (ParentList.Rows) ParentList.Rows.Remove(row);
        }
    }

    public class SPAttachmentCollection : IEnumerable<string>
    {
        private readonly Row row;
        internal SPAttachmentCollection(Row row) { this.row = row; }

        public int Count { get { return row.Attachments.Count; } }

        public void AddNow(string leafName, byte[] data)
        {
            lock (row)
            {
                if (row.Attachments.ContainsKey(leafName)) throw new SPException("A file with the name " + leafName + " already exists.");
                row.Attachments[leafName] = data;
            }
        }

        public void DeleteNow(string leafName)
        {
            lock (row)
                if (!row.Attachments.Remove(leafName)) throw new SPException("The attachment " + leafName + " does not exist.");
        }

        public IEnumerator<string> GetEnumerator() { return row.Attachments.Keys.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPFolder
    {
        internal SPFolder(SPList list, string url) { List = list; ServerRelativeUrl = url; }

        internal static string Normalize(string url)
        {
            url = (url ?? string.Empty).Trim().TrimEnd('/');
            Uri absolute;
            if (Uri.TryCreate(url, UriKind.Absolute, out absolute) && absolute.Scheme.StartsWith("http")) url = absolute.AbsolutePath;
            url = Uri.UnescapeDataString(url);
            return url.StartsWith("/") ? url : "/" + url;
        }

        internal SPList List { get; private set; }
        public bool Exists { get { return List != null; } }
        public string ServerRelativeUrl { get; private set; }
        public Guid ParentListId { get { return List == null ? Guid.Empty : List.ID; } }
        public SPFileCollection Files { get { return new SPFileCollection(this); } }
        public IList<SPContentType> UniqueContentTypeOrder { get { return null; } }

        /// <summary>Saves the folder; one that does not exist can't be saved.</summary>
        public void Update()
        {
            if (!Exists) throw new FileNotFoundException("The folder " + ServerRelativeUrl + " does not exist.");
        }
    }

    public class SPFileCollection : IEnumerable<SPFile>
    {
        private readonly SPFolder folder;
        internal SPFileCollection(SPFolder folder) { this.folder = folder; }

        private bool InFolder(Row r)
        {
            return r.FileName != null && string.Equals(r.FolderUrl, folder.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase);
        }

        private Row Find(string name)
        {
            lock (folder.List.Rows)
                return folder.List.Rows.FirstOrDefault(r => InFolder(r) && string.Equals(r.FileName, name, StringComparison.OrdinalIgnoreCase));
        }

        public SPFile this[string urlOfFile]
        {
            get
            {
                var row = folder.Exists ? Find(urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1)) : null;
                if (row == null) throw new ArgumentException("The file " + urlOfFile + " does not exist.");
                return new SPFile(folder.List, row);
            }
        }

        /// <summary>
        /// Stores a file. An existing file is never replaced without overwrite; with overwrite it is
        /// replaced when it has no metadata of its own or the current user has it checked out.
        /// Otherwise SPException. The content is read before that check, as SharePoint streams it
        /// first.
        /// </summary>
        public SPFile Add(string urlOfFile, Stream file, bool overwrite)
        {
            if (!folder.Exists) throw new SPException("The folder " + folder.ServerRelativeUrl + " does not exist.");
            if (string.IsNullOrEmpty(urlOfFile) || urlOfFile.IndexOfAny("\\/:*?\"<>|#%".ToCharArray()) >= 0)
                throw new SPException("The file name " + urlOfFile + " is not valid.");
            var ms = new MemoryStream();
            file.CopyTo(ms);
            var user = folder.List.ParentWeb.CurrentUser;
            var row = Find(urlOfFile);
            if (row != null)
            {
                var mine = row.CheckedOutBy != null && row.CheckedOutBy.ID == user.ID;
                var metadata = row.Values.Any(v => v.Value != null && folder.List.Fields.Items.Skip(SPList.BuiltInFieldCount).Any(f => f.InternalName == v.Key));
                if (!overwrite || (metadata && !mine))
                    throw new SPException("A file with the name " + folder.ServerRelativeUrl + "/" + urlOfFile + " already exists.");
            }
            else
            {
                row = folder.List.NewRow();
                row.FolderUrl = folder.ServerRelativeUrl;
                row.FileName = urlOfFile;
                row.Values["FileLeafRef"] = urlOfFile;
                row.Values["ContentTypeId"] = folder.List.ContentTypes.Items[0].Id.ToString();
                if (folder.List.ForceCheckout) row.CheckedOutBy = user;
            }
            row.Content = ms.ToArray();
            return new SPFile(folder.List, row);
        }

        public IEnumerator<SPFile> GetEnumerator()
        {
            List<Row> rows;
            lock (folder.List.Rows)
                rows = folder.List.Rows.Where(InFolder).ToList();
            return rows.Select(r => new SPFile(folder.List, r)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPFile
    {
        private readonly SPList list;
        private readonly Row row;

        internal SPFile(SPList list, Row row) { this.list = list; this.row = row; }

        public string Name { get { return row.FileName; } }
        public string ServerRelativeUrl { get { return row.FolderUrl + "/" + row.FileName; } }
        public SPListItem Item { get { return new SPListItem(list, row); } }
        public SPUser CheckedOutByUser { get { return row.CheckedOutBy; } }
        public byte[] OpenBinary() { return row.Content; }

        public void CheckOut()
        {
            if (row.CheckedOutBy != null) throw new SPException("The file " + ServerRelativeUrl + " is checked out.");
            row.CheckedOutBy = list.ParentWeb.CurrentUser;
        }

        public void CheckIn(string comment, SPCheckinType checkinType)
        {
            if (row.CheckedOutBy == null) throw new SPException("The file " + ServerRelativeUrl + " is not checked out.");
            row.CheckedOutBy = null;
        }

        public void Update() { }
    }

    public struct SPContentTypeId
    {
        private readonly string id;

        public SPContentTypeId(string id)
        {
            if (id == null || !id.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("The content type id " + id + " is not valid.");
            this.id = id.ToUpperInvariant().Replace("0X", "0x");
        }

        public override string ToString() { return id; }
        public override bool Equals(object obj) { return obj is SPContentTypeId && ((SPContentTypeId)obj).id == id; }
        public override int GetHashCode() { return (id ?? "").GetHashCode(); }
        public static bool operator ==(SPContentTypeId a, SPContentTypeId b) { return a.Equals(b); }
        public static bool operator !=(SPContentTypeId a, SPContentTypeId b) { return !a.Equals(b); }
    }

    public class SPContentType
    {
        internal SPContentType(SPList list, string id, string name, bool hidden, IEnumerable<string> fieldNames)
        {
            Id = new SPContentTypeId(id);
            Name = name;
            Hidden = hidden;
            Fields = new SPFieldCollection(fieldNames.Distinct().Select(n => list.Fields.GetFieldByInternalName(n)).Where(f => f != null).ToList());
        }

        public SPContentTypeId Id { get; private set; }
        public string Name { get; private set; }
        public bool Hidden { get; private set; }
        public SPFieldCollection Fields { get; private set; }
    }

    public class SPContentTypeCollection : IEnumerable
    {
        internal readonly List<SPContentType> Items = new List<SPContentType>();
        public int Count { get { return Items.Count; } }
        public SPContentType this[SPContentTypeId id] { get { return Items.FirstOrDefault(c => c.Id == id); } }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPFieldCollection : IEnumerable
    {
        internal readonly List<SPField> Items;
        internal SPFieldCollection(List<SPField> items) { Items = items; }

        internal SPField Find(string name)
        {
            lock (Items) return Items.FirstOrDefault(f => f.InternalName == name) ?? Items.FirstOrDefault(f => f.Title == name);
        }

        public int Count { get { return Items.Count; } }

        public SPField this[Guid id]
        {
            get
            {
                var field = Items.FirstOrDefault(f => f.Id == id);
                if (field == null) throw new ArgumentException("Value does not fall within the expected range.");
                return field;
            }
        }

        public SPField GetFieldByInternalName(string strName) { lock (Items) return Items.FirstOrDefault(f => f.InternalName == strName); }

        public bool ContainsField(string strName) { return Find(strName) != null; }

        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            lock (Items) Items.Add(new SPField(null, Guid.NewGuid(), strDisplayName, strDisplayName, type.ToString()) { Required = bRequired });
            return strDisplayName;
        }

        public IEnumerator GetEnumerator() { lock (Items) return Items.ToList().GetEnumerator(); }
    }

    public class SPFieldTypeDefinition
    {
        internal SPFieldTypeDefinition(string baseRenderingTypeName) { BaseRenderingTypeName = baseRenderingTypeName; }
        public string BaseRenderingTypeName { get; private set; }
    }

    public class SPField
    {
        internal SPField(SPList list, Guid id, string internalName, string title, string typeAsString)
        {
            ParentList = list;
            Id = id;
            InternalName = internalName;
            Title = title;
            TypeAsString = typeAsString;
            SPFieldType type;
            Type = Enum.TryParse(typeAsString.Replace("Multi", ""), out type) ? type : SPFieldType.Invalid;
            Choices = new List<string>();
        }

        internal static SPField Create(SPList list, XElement x)
        {
            var type = Store.Attr(x, "type");
            var id = new Guid(Store.Attr(x, "id"));
            var name = Store.Attr(x, "name");
            var title = Store.Attr(x, "title", name);
            SPField field;
            if (type.StartsWith("Taxonomy"))
                field = new TaxonomyField(list, id, name, title, type, new Guid(Store.Attr(x, "termStore")), new Guid(Store.Attr(x, "termSet")));
            else if (type.StartsWith("User"))
                field = new SPFieldUser(list, id, name, title, type);
            else if (type.StartsWith("Lookup"))
                field = new SPFieldLookup(list, id, name, title, type);
            else
                field = new SPField(list, id, name, title, type);
            field.Required = Store.Attr(x, "required") == "true";
            field.Hidden = Store.Attr(x, "hidden") == "true";
            field.Description = Store.Attr(x, "description");
            field.Choices.AddRange(Store.Attr(x, "choices", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            return field;
        }

        public Guid Id { get; private set; }
        public string InternalName { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public SPFieldType Type { get; private set; }
        public string TypeAsString { get; private set; }
        public bool Hidden { get; set; }
        public bool ReadOnlyField { get; set; }
        public bool Required { get; set; }
        public SPList ParentList { get; private set; }
        internal List<string> Choices { get; private set; }

        public SPFieldTypeDefinition FieldTypeDefinition
        {
            get { return new SPFieldTypeDefinition(Type == SPFieldType.Invalid || Type == SPFieldType.User ? "Lookup" : Type.ToString()); }
        }

        /// <summary>A new control that edits this field: a choice list for choices, rich text for notes, else a text box.</summary>
        public virtual BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl control;
                if (Type == SPFieldType.Choice) control = new DropDownChoiceField();
                else if (Type == SPFieldType.MultiChoice) control = new CheckBoxChoiceField();
                else if (Type == SPFieldType.Note) control = new RichTextField();
                else control = new TextField();
                control.Field = this;
                return control;
            }
        }

        public virtual string GetFieldValueAsText(object value)
        {
            if (value == null) return string.Empty;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            return value.ToString();
        }
    }

    public class SPFieldLookup : SPField
    {
        internal SPFieldLookup(SPList list, Guid id, string internalName, string title, string typeAsString)
            : base(list, id, internalName, title, typeAsString) { }

        public bool AllowMultipleValues { get { return TypeAsString.EndsWith("Multi"); } }
    }

    public class SPFieldUser : SPFieldLookup
    {
        internal SPFieldUser(SPList list, Guid id, string internalName, string title, string typeAsString)
            : base(list, id, internalName, title, typeAsString) { }
    }
}
