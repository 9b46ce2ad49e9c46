/*
 * COM-visible object exposed to the dialog's page script. Select runs on the stored UI dispatcher:
 * it performs the part selection against the dialog's calling context, then closes the dialog.
 */
using System;
using System.Runtime.InteropServices;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.CPMSWebView
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class P8Callback
    {
        public Context CallingContext { get; set; }

        public ECPMSWebViewModal WebDlg { get; set; }

        public void Select(string guid, string accessToken, string backendUrl)
        {
            // Invoke blocks the script call until the work is done. Without a stored dispatcher,
            // nothing runs.
            CPMSWebViewManager.Instance.CurrentDispatcher?.Invoke(new Action(() =>
            {
                var partService = new CPMSPartService();
                partService.SelectPart(guid, accessToken, backendUrl, CallingContext);
                WebDlg.CloseDialog();
            }));
        }
    }
}
