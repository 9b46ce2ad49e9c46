using System;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.EEplanInfoView
{
    public delegate void LoadEventHandler(object sender, EventArgs e);

    /// <summary>
    /// Page script object "emergencyAction": the page calls LoadStartPage to have the bar open its start page.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class EmergencyAction
    {
        public event LoadEventHandler Load;

        public void LoadStartPage()
        {
            Load?.Invoke(this, EventArgs.Empty);
        }
    }
}
