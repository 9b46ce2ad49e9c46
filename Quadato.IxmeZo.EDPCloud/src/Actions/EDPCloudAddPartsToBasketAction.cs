/*
 * Adds the parts named in the calling context to the cloud basket and can open a download dialog
 * for them. Execute reads PARTID1..PARTIDn through GetAllParts and reads the StartDownload and
 * ClearBasket flags. It can empty the basket first, then adds the parts through a BasketHandler.
 * When downloading, it attaches an ImportFinished handler that closes the dialog it opened, and
 * the finally block detaches that handler again, so the handler is attached only while Execute
 * runs.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.ObsaDex.WPF;
using System;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EDPCloud.Actions
{
    internal class EDPCloudAddPartsToBasketAction: IEplAction
    {
        /// <summary>
        /// Set just before the dialog opens so the ImportFinished handler can close that same
        /// instance; null until the first download.
        /// </summary>
        private DialogManager DialogManager;
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            // These defaults hold unless the helper calls below overwrite them through their ref
            // arguments; startDownload also decides in finally whether the handler is detached.
            bool startDownload = true;
            bool clearBasket = false;
            try
            {
                List<string> partIds = GetAllParts(oActionCallingContext);
                // With no usable part ids nothing is sent to the basket and the action reports
                // failure.
                if (partIds.Count == 0)
                {
                    return false;
                }

                string result = string.Empty;
                 oActionCallingContext.GetParameter("StartDownload", ref result);
                Helper.GetBoolActionParameter(result, ref startDownload);

                string result2 = string.Empty;
                oActionCallingContext.GetParameter("ClearBasket", ref result2);
                Helper.GetBoolActionParameter(result2, ref clearBasket);

                BasketHandler _basketHandler = new BasketHandler();

                // Clearing comes before adding so the new parts are not removed with the old ones;
                // a failed clear stops before any part is added.
                if(clearBasket)
                {
                    if (!_basketHandler.ClearBasket())
                    {
                        return false;
                    }
                }

                if (!_basketHandler.AddPartsToBasket(partIds))
                {
                    return false;
                }

                if (startDownload)
                {
                    PartsImporter.ImportFinished += PartsImporter_ImportFinished;
                    DialogManager = new DialogManager();
                    DialogManager.StartDialogModal("ModalDataPortalDownloadListView");
                }

                return true;
            }
            finally
            {
                if (startDownload)
                {
                    PartsImporter.ImportFinished -= PartsImporter_ImportFinished;
                }
            }
        }

        private void PartsImporter_ImportFinished(object sender, EventArgs e)
        {
            DialogManager?.CloseDialog();
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
            return;
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = Resources.IDS_ACTION_ADDTOBASKET;
            Ordinal = 20;
            return true;
        }

        private List<string> GetAllParts(ActionCallingContext actionCallingContext)
        {
            List<string> partIds = new List<string>();
            // The bound is the total parameter count, which also counts the flag parameters; e.g.
            // PARTID1, PARTID2 and StartDownload give 3, and the absent PARTID3 is skipped as long
            // as it leaves result null or empty.
            for (int i = 1; i <= actionCallingContext.GetParameterCount(); i++)
            {
                string result = null;
                actionCallingContext.GetParameter(string.Format("PARTID{0}", i), ref result);
                if (result != null && result != string.Empty)
                {
                    partIds.Add(result);
                }
            }

            return partIds;
        }
    }
}
