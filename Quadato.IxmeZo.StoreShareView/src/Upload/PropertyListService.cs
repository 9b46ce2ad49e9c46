/*
 * Fetches property lists as JSON and copies their whitelists into indexed settings.
 * GetPropertyLists must run first because it stores the parsed JSON in a field, and UpdateSettings
 * reads that field for seven object types. For each type it walks to that type's node, takes its
 * "whitelist" array and rewrites the matching setting.
 */
using System;
using Newtonsoft.Json;
using System.Net.Http;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.StoreShareView.Upload
{
    class PropertyListService
    {
        private dynamic propertyLists;

        public bool GetPropertyLists(string url)
        {
            // Clearing the field first means a failed or empty fetch returns false, and
            // UpdateSettings then changes nothing.
            propertyLists = null;
            if (!string.IsNullOrEmpty(url))
            {
                UriBuilder uri = new UriBuilder(url);
                // Setting Query replaces any query string that url already had.
                uri.Query = @"q=publish";
                using (var client = new HttpClient())
                {
                    using (var response = client.GetAsync(uri.ToString()).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            string s = response.Content.ReadAsStringAsync().Result;
                            if (!string.IsNullOrEmpty(s))
                            {
                                propertyLists = JsonConvert.DeserializeObject(s);
                            }
                        }
                    }
                }
            }
            return (propertyLists != null) ? true : false;
        }

        public void UpdateSettings()
        {
            UpdateSettings("Project");
            UpdateSettings("Page");
            UpdateSettings("Part");
            UpdateSettings("Device");
            UpdateSettings("Function");
            UpdateSettings("Representation");
            UpdateSettings("Configuration");
        }

        private void UpdateSettings(string objectType)
        {
            if (propertyLists != null)
            {
                dynamic props = propertyLists;
                // A missing segment is skipped, and props stays at the parent. For "Project" with
                // no "project" key, the whitelist is then looked up at the root.
                foreach (string name in objectType.ToLower().Split('.'))
                {
                    if (props[name] != null)
                    {
                        props = props[name];
                    }
                }
                UpdateSettings(props, objectType, "WhiteList");
            }
        }

        private void UpdateSettings(dynamic obj, string objectType, string listName)
        {
            if (obj != null)
            {
                dynamic props = (dynamic)obj[listName.ToLower()];
                UpdateSettings(props, objectType + "." + listName);
            }
        }

        private void UpdateSettings(dynamic props, string setting)
        {
            if (props != null)
            {
                string configurationName = "STATION.PublishProjectLog.Properties." + setting;
                Settings settings = new Quadato.DorvaLix.Base.Settings();
                // Old entries are removed first so that a shorter list leaves no stale indexes.
                settings.RemoveAllIndexedSetting(configurationName);
                int n = 0;
                foreach (string value in props)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        // n grows only for non-empty values, so indexes stay contiguous. For
                        // ["a","","b"], a is stored at 0 and b at 1.
                        settings.SetStringSetting(configurationName, value, n++);
                    }
                }
            }
        }
    }
}
