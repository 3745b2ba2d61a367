// Part of the SharePoint 2013 stand-in: lookup and user values in SharePoint's "1;#Title" form.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPFieldLookupValue
    {
        public SPFieldLookupValue() { }

        public SPFieldLookupValue(int lookupId, string lookupValue) { LookupId = lookupId; LookupValue = lookupValue; }

        /// <summary>Reads "id;#value"; a bare number is an id with no value.</summary>
        public SPFieldLookupValue(string fieldValue)
        {
            var parts = (fieldValue ?? string.Empty).Split(new[] { ";#" }, StringSplitOptions.None);
            int id;
            if (!int.TryParse(parts[0], out id)) throw new ArgumentException("Invalid lookup value: " + fieldValue);
            LookupId = id;
            LookupValue = parts.Length > 1 ? parts[1] : string.Empty;
        }

        public int LookupId { get; set; }
        public string LookupValue { get; protected set; }
        public override string ToString() { return LookupId + ";#" + LookupValue; }

        internal static IEnumerable<string[]> Pairs(string value)
        {
            var parts = (value ?? string.Empty).Split(new[] { ";#" }, StringSplitOptions.None);
            for (var i = 0; i + 1 < parts.Length; i += 2)
                yield return new[] { parts[i], parts[i + 1] };
        }
    }

    public class SPFieldLookupValueCollection : List<SPFieldLookupValue>
    {
        public SPFieldLookupValueCollection() { }

        public SPFieldLookupValueCollection(string fieldValue)
        {
            AddRange(SPFieldLookupValue.Pairs(fieldValue).Select(p => new SPFieldLookupValue(int.Parse(p[0]), p[1])));
        }

        public override string ToString() { return string.Join(";#", this.Select(v => v.ToString())); }
    }

    public class SPFieldUserValue : SPFieldLookupValue
    {
        public SPFieldUserValue() { }

        /// <summary>Reads "id;#name"; a login alone gives no id and an empty LookupValue.</summary>
        public SPFieldUserValue(SPWeb web, string fieldValue)
        {
            if (fieldValue != null && fieldValue.Contains(";#"))
            {
                var v = new SPFieldLookupValue(fieldValue);
                LookupId = v.LookupId;
                LookupValue = v.LookupValue;
                var user = string.IsNullOrEmpty(LookupValue) ? web.GetUser(LookupId) : null;
                if (user != null) LookupValue = user.Name;
            }
            else
            {
                LookupValue = string.Empty;
            }
        }

        internal SPFieldUserValue(int id, string name) : base(id, name) { }
    }

    public class SPFieldUserValueCollection : List<SPFieldUserValue>
    {
        public SPFieldUserValueCollection() { }

        public SPFieldUserValueCollection(SPWeb web, string fieldValue)
        {
            AddRange(SPFieldLookupValue.Pairs(fieldValue).Select(p => new SPFieldUserValue(int.Parse(p[0]), p[1])));
        }

        public override string ToString() { return string.Join(";#", this.Select(v => v.ToString())); }
    }
}
