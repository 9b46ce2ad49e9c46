/*
 * Supplies the service kinds that can be chosen, holding the single entry WebService.
 */
using System.Collections.ObjectModel;

namespace SybeNix
{
    public class AllServices : ObservableCollection<string>
    {
        // currently only http.sys supported
        public AllServices()
        {
            Add("WebService");
        }
    }
}
