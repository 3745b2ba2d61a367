/*
 * Keeps an on/off flag for each list type, keyed by the enum value's name. Init clears it and
 * enables the five listed types, and Get treats a type with no entry as allowed.
 */
using System.Collections.Generic;
using System.Linq;

namespace FileUploaderHtml.Configuration
{
    public class AllowedListTypes : Dictionary<string, bool>
    {
        public void Init()
        {
            Clear();
            Set(ListType.All, true);
            Set(ListType.Generic, true);
            Set(ListType.Library, true);
            Set(ListType.Tasks, true);
            Set(ListType.Calendar, true);
        }

        public void Set(ListType listType, bool v)
        {
            var key = listType.ToString();
            Set(key, v);
        }

        public void Set(string key, bool v)
        {
            if (!ContainsKey(key))
                this.Add(key, v);
            else
                this[key] = v;
        }

        public bool Get(ListType listType)
        {
            var key = listType.ToString();
            // Only an explicit false entry blocks a type; a missing key counts as allowed.
            return !ContainsKey(key) || this[key];
        }
    }
}
