/*
 * Stores one string per list for one site and one context id, keyed by the list id after its
 * braces are stripped and it is lowercased, so "{AbC}" and "abc" name the same entry; assigning
 * null through the indexer deletes the entry.
 */
using Microsoft.SharePoint;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Xml.Serialization;

namespace FileUploaderHtml.Configuration
{   internal class ConfigStore
    {
        private readonly ConfigurationList _configList;
        /// <summary>
        /// Passed with every lookup, save and remove, so entries for the same list id under
        /// different context ids stay separate.
        /// </summary>
        private readonly string contextId;

        public ConfigStore(SPSite configListSite, string contextId)
        {
            this.contextId = contextId;
            _configList = new ConfigurationList(configListSite);
        }

        public bool Contains(string listId)
        {
            ClearFormat(ref listId);
            return _configList.ContainsKey(listId, contextId);

        }

        public string this[string listId]
        {
            get
            {
                ClearFormat(ref listId);
                return _configList.Get(listId.ToLower(), contextId);
            }
            set
            {
                ClearFormat(ref listId);
                // A null value removes the entry instead of saving it, so Remove simply assigns
                // null.
                if (value != null)
                    _configList.Save(contextId, listId.ToLower(), value);
                else
                    _configList.Remove(listId.ToLower(), contextId);
            }
        }

        public void Remove(string listId)
        {
            ClearFormat(ref listId);
            // Contains normalizes the id again; trimming and lowercasing an already normalized id
            // leaves it unchanged.
            if (Contains(listId))
                this[listId] = null;
        }

        private void ClearFormat(ref string value)
        {
            // Only leading and trailing braces are trimmed, so "{A1-B2}" becomes "a1-b2". A null
            // id throws here, before the store is touched.
            value = value.Trim('{', '}').ToLower();
        }
    }
}
