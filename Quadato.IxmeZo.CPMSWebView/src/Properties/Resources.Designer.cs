// Strongly typed access to the string resources in Resources.resx.
namespace Quadato.IxmeZo.CPMSWebView.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Quadato.IxmeZo.CPMSWebView.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CPMSCaption
        {
            get { return ResourceManager.GetString("CPMSCaption", resourceCulture); }
        }

        internal static string CPMSProgressDownload
        {
            get { return ResourceManager.GetString("CPMSProgressDownload", resourceCulture); }
        }

        internal static string CPMSProgressUpload
        {
            get { return ResourceManager.GetString("CPMSProgressUpload", resourceCulture); }
        }

        internal static string EStockConnectionFailed
        {
            get { return ResourceManager.GetString("EStockConnectionFailed", resourceCulture); }
        }
    }
}
