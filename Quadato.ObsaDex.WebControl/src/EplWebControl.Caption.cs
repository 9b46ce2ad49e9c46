using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.ObsaDex.WebControl
{
    public partial class EplWebControl
    {
        /// <summary>
        /// Sends the new address to the host as the caption of the apps ("setAppsCaption").
        /// </summary>
        private void SetAppsCaption(string location)
        {
            EventParameterString oEventParameterString = new EventParameterString();
            oEventParameterString.String = location;
            new EventManager().Send("setAppsCaption", oEventParameterString);
        }
    }
}
