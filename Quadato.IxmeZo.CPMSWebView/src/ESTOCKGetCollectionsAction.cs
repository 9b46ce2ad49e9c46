/*
 * Fetches the service's collections and returns them to the caller as one "id;name" string per
 * collection. Execute returns false with no output when the license check fails. Otherwise it
 * creates a service in the default running context and fills the context's string list only when
 * at least one collection comes back. Any error text is reported as an "error" parameter with a
 * false result.
 */
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.CPMSWebView
{
    internal class ESTOCKGetCollectionsAction : IEplAction
    {
        #region IEplAction Members

        public bool Execute(Quadato.DorvaLix.ApplicationFramework.ActionCallingContext ctx)
        {
            if (PlatformHelperService.IsLicensed() == false)
            {
              return false;
            }

            bool ok = true;
            EStockService eStockService = EStockService.Create(RunningContext.Default);
            string error = "";
            // GetCollections reports failure through the ref error string; on a null or empty
            // result SetStrings is never called.
            Collection[] collections = eStockService.GetCollections(ref error);
            if (collections != null && collections.Length > 0)
            {
                string[] stringColl = new string[collections.Length];
                int index = 0;
                foreach (Collection collection in collections)
                {
                    // Example: Id "42" and Name "Pumps" give "42;Pumps". The upload action later
                    // takes the text before the first ';' as the id.
                    string str = collection.Id + ";" + collection.Name;
                    stringColl[index++] = str;
                }
                ctx.SetStrings(stringColl);
            }
            // Error is checked separately from the collections, so strings can be set and the
            // action still return false.
            if (error.Length > 0)
            {
                ctx.AddParameter("error", error);
                ok = false;
            }

            return ok;
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "ESTOCKGetCollectionsAction";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        #endregion
    }
}
