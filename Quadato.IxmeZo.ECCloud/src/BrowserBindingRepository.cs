/*
 * Maps script-visible names to the objects exposed under them. The browser utility adds each entry
 * as a host object once a browser's core is ready.
 */
using System.Collections.Generic;

namespace Quadato.IxmeZo.ECCloud
{
    public class BrowserBindingRepository
    {
        // Dict which holds for each entry in the browser JavaScript code the C# Object (name of entry in browser)
        public Dictionary<string, object> Dictionary { get; set; }

        public BrowserBindingRepository()
        {
            Dictionary = new Dictionary<string, object>();
        }
        // Adds a view for accessing c# Business Objects inside a Browser instance
        public void AddBinding(string sJScriptName, object obj)
        {
            // Binding the same name twice throws, because Dictionary.Add rejects duplicate keys.
            Dictionary.Add(sJScriptName, obj);
        }
    }
}
