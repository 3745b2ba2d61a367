// Part of the SharePoint 2013 stand-in: the term store with its groups, term sets and terms,
// taxonomy fields holding "Label|guid" values, the tagging control, and video sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace Microsoft.SharePoint.Taxonomy
{
    public class Group
    {
        internal Group(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Term
    {
        internal Term(Guid id, string name) { Id = id; Name = name; }
        public Guid Id { get; private set; }
        public string Name { get; private set; }
    }

    public class TermSet
    {
        internal TermSet(Guid id, string name, Group group) { Id = id; Name = name; Group = group; Terms = new List<Term>(); }
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public Group Group { get; private set; }
        public List<Term> Terms { get; private set; }
    }

    public class TermStore
    {
        internal static readonly List<TermStore> All = new List<TermStore>();
        private readonly List<TermSet> termSets = new List<TermSet>();

        internal TermStore(XElement x)
        {
            Id = new Guid(Store.Attr(x, "id"));
            Name = Store.Attr(x, "name");
            foreach (var g in x.Elements("Group"))
            {
                var group = new Group(Store.Attr(g, "name"));
                foreach (var s in g.Elements("TermSet"))
                {
                    var set = new TermSet(new Guid(Store.Attr(s, "id")), Store.Attr(s, "name"), group);
                    set.Terms.AddRange(s.Elements("Term").Select(t => new Term(new Guid(Store.Attr(t, "id")), Store.Attr(t, "label"))));
                    termSets.Add(set);
                }
            }
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public TermSet GetTermSet(Guid termSetId) { return termSets.FirstOrDefault(s => s.Id == termSetId); }
    }

    public class TermStoreCollection : List<TermStore>
    {
        internal TermStoreCollection(IEnumerable<TermStore> stores) : base(stores) { }

        public TermStore this[Guid id]
        {
            get
            {
                var store = this.FirstOrDefault(s => s.Id == id);
                if (store == null) throw new ArgumentOutOfRangeException("id", "The term store " + id + " does not exist.");
                return store;
            }
        }
    }

    public class TaxonomySession
    {
        public TaxonomySession(SPSite site)
        {
            // The site argument is ignored and every store loaded from site.xml is offered,
            // whereas SharePoint opens only the term stores connected to the site's web
            // application.
            TermStores = new TermStoreCollection(TermStore.All);
        }

        public TermStoreCollection TermStores { get; private set; }
        /// <summary>
        /// This stub answers the first loaded store, whereas SharePoint answers the store marked as
        /// the default keyword store, or null when none is.
        /// </summary>
        public TermStore DefaultKeywordsTermStore { get { return TermStores.FirstOrDefault(); } }
    }

    public class TaxonomyField : SPFieldLookup
    {
        internal TaxonomyField(SPList list, Guid id, string internalName, string title, string typeAsString, Guid sspId, Guid termSetId)
            : base(list, id, internalName, title, typeAsString)
        {
            SspId = sspId;
            TermSetId = termSetId;
        }

        public Guid SspId { get; private set; }
        public Guid TermSetId { get; private set; }
        /// <summary>
        /// Both values are fixed in this stub, whereas SharePoint reads the anchor and the keyword
        /// flag from the field's own settings.
        /// </summary>
        public Guid AnchorId { get { return Guid.Empty; } }
        public bool IsKeyword { get { return false; } }

        public void SetFieldValue(SPListItem item, TaxonomyFieldValue value)
        {
            Check(value);
            item[InternalName] = value.ToString();
        }

        public void SetFieldValue(SPListItem item, TaxonomyFieldValueCollection values)
        {
            if (!AllowMultipleValues && values.Count > 1) throw new ArgumentException("The field " + Title + " takes one value.");
            foreach (var value in values) Check(value);
            item[InternalName] = values.ToString();
        }

        /// <summary>A value must name a term of the field's term set.</summary>
        private void Check(TaxonomyFieldValue value)
        {
            var set = new TaxonomySession(null).TermStores[SspId].GetTermSet(TermSetId);
            if (!set.Terms.Any(t => t.Id.ToString() == value.TermGuid))
                throw new ArgumentException("The term " + value.Label + "|" + value.TermGuid + " is not in the term set " + set.Name + ".");
        }
    }

    public class TaxonomyFieldValue
    {
        public TaxonomyFieldValue(TaxonomyField field) { }

        public string Label { get; set; }
        public string TermGuid { get; set; }

        /// <summary>Reads "Label|guid".</summary>
        public void PopulateFromLabelGuidPair(string pair)
        {
            var parts = (pair ?? string.Empty).Split('|');
            Guid guid;
            if (parts.Length != 2 || !Guid.TryParse(parts[1], out guid)) throw new ArgumentException("Invalid label and guid pair: " + pair);
            Label = parts[0];
            TermGuid = guid.ToString();
        }

        public override string ToString() { return Label + "|" + TermGuid; }
    }

    public class TaxonomyFieldValueCollection : List<TaxonomyFieldValue>
    {
        private readonly TaxonomyField field;

        public TaxonomyFieldValueCollection(TaxonomyField field) { this.field = field; }

        /// <summary>Reads "Label|guid" pairs separated by ';'.</summary>
        public void PopulateFromLabelGuidPairs(string text)
        {
            foreach (var pair in (text ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var value = new TaxonomyFieldValue(field);
                value.PopulateFromLabelGuidPair(pair);
                Add(value);
            }
        }

        public override string ToString() { return string.Join(";", this.Select(v => v.ToString())); }
    }

    /// <summary>The term picker as a text box of "Label|guid" pairs separated by ';'.</summary>
    public class TaxonomyWebTaggingControl : TextBox
    {
        /// <summary>
        /// The settings below are only stored and change nothing: the control stays a plain text
        /// box, unlike SharePoint's term picker, which uses them to limit term sets, multiple
        /// values and new terms.
        /// </summary>
        public TaxonomyWebTaggingControl() { SspId = new List<Guid>(); }

        public bool IsMulti { get; set; }
        public bool IsAddTerms { get; set; }
        public bool AllowFillIn { get; set; }
        public bool IsSpanTermSets { get; set; }
        public bool IsSpanTermStores { get; set; }
        public List<Guid> SspId { get; private set; }
        public string FieldName { get; set; }
        public string FieldId { get; set; }
        public string SSPList { get; set; }
        public Guid AnchorId { get; set; }
        public string TermSetList { get; set; }
    }
}

namespace Microsoft.Office.DocumentManagement.VideoSets
{
    public static class VideoSet
    {
        /// <summary>Stores the video in a video set folder named after the file, under the given folder; answers its URL.</summary>
        public static string UploadVideo(SPList list, string fileName, Stream stream, bool overwrite, string folderUrl)
        {
            var parent = list.ParentWeb.GetFolder(folderUrl);
            if (parent.ParentListId != list.ID) throw new SPException("The folder " + folderUrl + " is not in " + list.Title + ".");
            var setUrl = parent.ServerRelativeUrl + "/" + Path.GetFileNameWithoutExtension(fileName);
            lock (list.FolderUrls)
                if (!list.FolderUrls.Contains(setUrl)) list.FolderUrls.Add(setUrl);
            return list.ParentWeb.GetFolder(setUrl).Files.Add(fileName, stream, overwrite).ServerRelativeUrl;
        }
    }
}
