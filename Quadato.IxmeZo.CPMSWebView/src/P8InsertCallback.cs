/*
 * COM-visible object exposed to the bar's page script. Insert downloads, embeds and places a part.
 * GetAllParts lists the part numbers in the parts database. Both run synchronously on the stored
 * UI dispatcher.
 */
using System;
using System.Runtime.InteropServices;
using Quadato.DorvaLix.MasterData;

namespace Quadato.IxmeZo.CPMSWebView
{
    /// <summary>
    /// ComVisible with an AutoDual class interface is what lets WebView2 expose the public methods
    /// to script.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class P8InsertCallback
    {
        public void Insert(string guid, string accessToken, string backendUrl)
        {
            CPMSWebViewManager.Instance.CurrentDispatcher?.Invoke(new Action(() =>
            {
                var partService = new CPMSPartService();
                partService.InsertPart(guid, accessToken, backendUrl, true);
            }));
        }

        public string[] GetAllParts()
        {
            // parts stays null when no dispatcher is set, because the delegate then never runs.
            string[] parts = null;
            CPMSWebViewManager.Instance.CurrentDispatcher?.Invoke(new Action(() =>
            {
                MDPartsDatabase database = new MDPartsManagement().OpenDatabase();
                // The array is sized from database.Parts and filled in enumeration order, one part
                // number per entry.
                parts = new string[database.Parts.Length];
                int index = 0;
                foreach (MDPart part in database.Parts)
                {
                    parts[index++] = part.PartNr;
                }
            }));
            return parts;
        }
    }
}
