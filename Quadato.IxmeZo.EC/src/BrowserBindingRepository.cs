/*
 * Maps JavaScript object names to the objects bound for one browser.
 */
using System.Collections.Generic;

namespace Quadato.IxmeZo.EC
{
    public class BrowserBindingRepository
    {
         public Dictionary<string, object> Dictionary { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowserBindingRepository"/> class.
        /// </summary>
        public BrowserBindingRepository()
        {
            this.Dictionary = new Dictionary<string, object>();
        }

        /// <summary>
        /// Adds the given object to the dictionary under the given name.
        /// </summary>
        /// <param name="sJScriptName"></param>
        /// <param name="obj"></param>
        public void AddBinding(string sJScriptName, object obj)
        {
            // Dictionary.Add throws ArgumentException for a name that is already present, so each
            // JavaScript name can be bound only once per browser.
            Dictionary.Add(sJScriptName, obj);
        }


    }
}
