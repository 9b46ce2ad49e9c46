/*
 * Describes one named browser dialog: the objects to expose to its page scripts, and its start
 * URL. The URL is stored in a user setting named by a fixed prefix plus the dialog name. The
 * constructor creates that setting empty when it is missing, so later reads and writes find it.
 */
using System;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.ECCloud
{
    public class BrowserConfiguration
    {
        // Holds the objects which will be exposed to the JavaScript code of the browser
        public BrowserBindingRepository BindingsToJavascript { get; }
        public string Name { get; set; }

        public string Url
        {
            get
            {
                var settings = new Settings();
                var setting = "USER.Quadato@IxmeZo@EC.URL." + Name;
                return settings.GetStringSetting(setting, 0);
            }
            set
            {
                var setting = "USER.Quadato@IxmeZo@EC.URL." + Name;
                new Settings().SetStringSetting(setting, value, 0);
            }
        }

        public BrowserConfiguration(string name)
        {
            BindingsToJavascript = new BrowserBindingRepository();
            Name = name;

            var settings = new Settings();
            var str = "USER.Quadato@IxmeZo@EC.URL." + Name;
            if (!settings.ExistSetting(str))
            {
                new Settings().AddStringSetting(str, Array.Empty<string>(), Array.Empty<string>());
            }
        }
    }
}
