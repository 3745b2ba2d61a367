/*
 * Reads the lists of one web for the settings forms: all visible lists, only visible document
 * libraries, or a single list by id. Both list methods return new lists sorted by title.
 */
using Microsoft.SharePoint;
using System;
using System.Collections.Generic;

namespace FileUploaderHtml.DataProviders
{
    class WebDataProvider
    {
        private SPWeb _web;
        internal WebDataProvider(SPWeb web)
        {
            _web = web;
        }

        internal IEnumerable<SPList> GetLists()
        {
            List<SPList> list = new List<SPList>();
            var lists = _web.Lists;

            foreach (SPList item in lists)
            {
                if (item.Hidden == false)
                    list.Add(item);
            }

            // string.Compare uses the current culture, so the order follows the user's locale.
            list.Sort(delegate (SPList x, SPList y) { return string.Compare(x.Title, y.Title); });

            return list; 
        }

        internal IEnumerable<SPList> GetLibs()
        {
            List<SPList> list = new List<SPList>();
            var lists = _web.Lists;

            foreach (SPList item in lists)
            {
                // The base type is compared by its enum name, "DocumentLibrary".
                if (item.Hidden == false && item.BaseType.ToString() == "DocumentLibrary")
                    list.Add(item);
            }

            list.Sort(delegate (SPList x, SPList y) { return string.Compare(x.Title, y.Title); });

            return list;
        }

        internal SPList GetListById(Guid id)
        {
            // An empty id returns null without a lookup, so an unset configuration yields no list.
            if (id.Equals(Guid.Empty))
                return null;

            return _web.Lists[id];
        }
    }
}
