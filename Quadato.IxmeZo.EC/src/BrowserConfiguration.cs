/*
 * Holds the name, start URL and JavaScript bindings of one integrated browser; BrowserRepository
 * creates one per name on first request. Each configuration gets its own empty binding repository
 * in the constructor, so bindings are never shared between browsers, and Url stays null until it
 * is set.
 */
namespace Quadato.IxmeZo.EC
{
    /// <summary>
    /// Basic configuration for an integrated browser
    /// </summary>
    public class BrowserConfiguration
    {
        /// <summary>
        /// Gets bindings from the applications to JavaScript.
        /// </summary>
        public BrowserBindingRepository BindingsToJavascript { get; }

        /// <summary>
        /// Gets or sets the unique name of the browser
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Url which should be openend in this browser.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowserConfiguration"/> class.
        /// </summary>
        /// <param name="name">The name of the browser</param>
        public BrowserConfiguration(string name)
        {
            this.BindingsToJavascript = new BrowserBindingRepository();
            this.Name = name;
        }
    }
}
