using System.Linq;
using Microsoft.SharePoint;

namespace FileUploaderHtml.Configuration
{
    /// <summary>
    /// Keeps each web's config XML per list key in a hidden list of the site's root web, read and
    /// written under the system account.
    /// </summary>
    internal class ConfigurationList
    {
        private const string ListTitle = "PriradorUploaderConfiguration";
        private const string ContextField = "ContextId";
        private const string ValueField = "ConfigValue";

        private readonly SPSite _site;

        public ConfigurationList(SPSite site)
        {
            _site = site;
        }

        public bool ContainsKey(string listId, string contextId)
        {
            return Get(listId, contextId) != null;
        }

        public string Get(string listId, string contextId)
        {
            using (var site = _site.OpenUnderSystemAccount())
            {
                var item = Find(site.RootWeb.Lists.TryGetList(ListTitle), listId, contextId);
                return item == null ? null : item[ValueField] as string;
            }
        }

        public void Save(string contextId, string listId, string value)
        {
            using (var site = _site.OpenUnderSystemAccount())
            {
                var list = EnsureList(site.RootWeb);
                var item = Find(list, listId, contextId) ?? list.Items.Add();
                item["Title"] = listId;
                item[ContextField] = contextId;
                item[ValueField] = value;
                item.Update();
            }
        }

        public void Remove(string listId, string contextId)
        {
            using (var site = _site.OpenUnderSystemAccount())
            {
                var item = Find(site.RootWeb.Lists.TryGetList(ListTitle), listId, contextId);
                if (item != null)
                    item.Delete();
            }
        }

        private static SPListItem Find(SPList list, string listId, string contextId)
        {
            if (list == null)
                return null;
            return list.Items.Cast<SPListItem>().FirstOrDefault(i => (i["Title"] as string) == listId && (i[ContextField] as string) == contextId);
        }

        private static SPList EnsureList(SPWeb web)
        {
            var list = web.Lists.TryGetList(ListTitle);
            if (list == null)
            {
                list = web.Lists[web.Lists.Add(ListTitle, string.Empty, SPListTemplateType.GenericList)];
                list.Hidden = true;
                list.Fields.Add(ContextField, SPFieldType.Text, false);
                list.Fields.Add(ValueField, SPFieldType.Note, false);
                list.Update();
            }
            return list;
        }
    }
}
