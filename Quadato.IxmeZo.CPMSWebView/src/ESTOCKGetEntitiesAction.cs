/*
 * Host action that lists the entity ids of one e-stock collection. It reads the collection id from
 * "Collection", fetches the ids through EStockService, URL-decodes them and returns them as the
 * context's strings, with "successfully" set to "1". It returns false when unlicensed or when the
 * fetch gives null.
 */
using System.Web;
using System.Windows.Forms;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.DorvaLix.DataModel.E3D;
using static Quadato.IxmeZo.CPMSWebView.EStockService;

namespace Quadato.IxmeZo.CPMSWebView
{
    class ESTOCKGetEntitiesAction : IEplAction
    {
        public bool Execute(ActionCallingContext ctx)
        {
            // Without a licence nothing is read or requested.
            if (!PlatformHelperService.IsLicensed())
            {
                return false;
            }

            string keys = "";
            ctx.GetParameter("Collection", ref keys);
            string error = "";

            EStockService webService = EStockService.Create(RunningContext.Default);

            // An empty Collection parameter skips the request, so the action returns true with no
            // strings set.
            if (keys != "")
            {
                Cursor.Current = Cursors.WaitCursor;
                string[] collectionEntities = webService.GetCollectionEntitiesAsync(keys, ref error);
                if (collectionEntities != null)
                {
                    ctx.AddParameter("successfully", "1");
                    for (int i = 0; i < collectionEntities.Length; i++)
                    {
                        // The service gives the ids url-encoded; they are decoded in place before
                        // being handed back.
                        collectionEntities[i] = HttpUtility.UrlDecode(collectionEntities[i]);
                    }
                    ctx.SetStrings(collectionEntities);
                }
                else
                {
                    return false;
                }
            }
            if (error.Length > 0)
            {
                ctx.AddParameter("error", error);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Registers the action under the name "ESTOCKGetEntitiesAction" with ordinal 20.
        /// </summary>
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "ESTOCKGetEntitiesAction";
            Ordinal = 20;
            return true;
        }
        public void GetActionProperties(ref ActionProperties actionProperties) { }
    }
}
