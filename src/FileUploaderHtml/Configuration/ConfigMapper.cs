namespace FileUploaderHtml.Configuration
{
    using System;

    using Microsoft.SharePoint;

    /// <summary>
    /// Get and set config info
    /// 1) If web don't config, look for other web in the farm.
    /// 2) set value to the right place to store config value
    /// </summary>
    internal class ConfigMapper
    {
        readonly string _listId;

        ConfigStore _configStore;

        public ConfigMapper(string listId, SPSite configListSite, string contextId)
        {
            this._listId = listId;
            this._configStore = new ConfigStore(configListSite, contextId);
        }

        internal ConfigItem GetRelevantConfig()
        {
            // The empty Guid string is the key for the farm-wide config.
            var empty = Guid.Empty.ToString();
            var isFarmConfig = empty == this._listId;

            // farm config
            ConfigItem farmConfig = null;
            if (this._configStore.Contains(empty))
            {
                farmConfig = ConfigItem.ToObject(this._configStore[empty]);
            }

            if (!isFarmConfig)
            {
                // site config
                if (this._configStore.Contains(this._listId))
                {
                    var siteConfig = ConfigItem.ToObject(this._configStore[this._listId]);
                    // A list config that does not follow web settings replaces the farm config
                    // completely.
                    if (!siteConfig.FollowWebSetting)
                    {
                        farmConfig = siteConfig;
                    }
                    else if (farmConfig != null)
                    {
                        // When the list defers to the farm config, or has no config of its own,
                        // the farm config is returned marked as Parent.
                        farmConfig.Type = ConfigType.Parent;
                    }
                }
                else if (farmConfig != null)
                {
                    farmConfig.Type = ConfigType.Parent;
                }
            }

            if (farmConfig == null)
            {
                // With neither config stored, the defaults are returned, and they are not saved.
                return new ConfigItem();
            }

            return farmConfig;
        }

        /// <summary>
        /// The relevant config for this mapper's list, carrying the list's id.
        /// </summary>
        internal ConfigItem GetListConfig()
        {
            var config = this.GetRelevantConfig();
            config.ListId = this._listId;
            return config;
        }

        /// <summary>
        /// The config stored under the web key, or the defaults.
        /// </summary>
        internal ConfigItem GetWebLevelConfig()
        {
            var empty = Guid.Empty.ToString();
            return this._configStore.Contains(empty) ? ConfigItem.ToObject(this._configStore[empty]) : new ConfigItem();
        }

        /// <summary>
        /// The value is stored as given under this list's id, or under the farm key when the id is
        /// the empty Guid.
        /// </summary>
        internal void SetConfig(string value)
        {
            this._configStore[this._listId] = value;
        }
    }
}
