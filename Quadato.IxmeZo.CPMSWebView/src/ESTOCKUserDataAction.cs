using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.ApplicationFramework;
using System.Windows.Forms;
namespace Quadato.IxmeZo.CPMSWebView
{
    internal class ESTOCKUserDataAction : IEplAction
    {
        #region IEplAction Members

        public bool Execute(Quadato.DorvaLix.ApplicationFramework.ActionCallingContext ctx)
        {
       
            bool ok = true;
            try
            {
                if (PlatformHelperService.IsLicensed())
                {
                    string[] parameters = ctx.GetParameters();
                    // Array.IndexOf matches whole parameter names exactly and case-sensitively, so
                    // "GetOrganizationId" would match no branch and the action returns true with
                    // no output.
                    if (Array.IndexOf(parameters, "getorganizationid") != -1)
                    {
                        EStockService cpmService = EStockService.Create(RunningContext.Default);
                        if (cpmService != null)
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            UserInfo info = cpmService.GetUserInfo();
                            // The Guid is written in its default form: 32 hex digits separated by
                            // hyphens.
                            ctx.AddParameter("organizationId", info.OrganizationId.ToString());
                        }
                    }
                    else if (Array.IndexOf(parameters, "getorganization") != -1)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        EStockService cpmService = EStockService.Create(RunningContext.Default);
                        if (cpmService != null)
                        {
                            string name = cpmService.GetOrganization();
                            ctx.AddParameter("OrganizationName", name);
                        }
                    }
                    else if (Array.IndexOf(parameters, "getuserrole") != -1)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        EStockService cpmService = EStockService.Create(RunningContext.Default);
                        if (cpmService != null)
                        {
                            string error = "";
                            // The role is added even when error text comes back; in that case
                            // "error" is added too and the result is false.
                            ctx.AddParameter("UserRole", cpmService.GetUserRole(ref error));
                            if (error.Length > 0)
                            {
                                ctx.AddParameter("error", error);
                                ok = false;
                            }
                        }
                    }
                    else if (Array.IndexOf(parameters, "getcollectionlastmodifieddate") != -1)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        EStockService cpmService = EStockService.Create(RunningContext.Default);
                        if (cpmService != null)
                        {
                            string collectionId = "";
                            // The collection id is read only in this branch; if it is absent, an
                            // empty id is passed on.
                            ctx.GetParameter("collectionid", ref collectionId);
                            ctx.AddParameter("collectionlastmodifieddate", cpmService.GetCollectionLastModifiedDate(collectionId));
                        }
                    }
                    else if (Array.IndexOf(parameters, "getbaseurl") != -1)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        EStockService cpmService = EStockService.Create(RunningContext.Default);
                        if (cpmService != null)
                        {
                            ctx.AddParameter("baseurl", cpmService.getbaseUrlForApps());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseException be = new BaseException("Failed: '" + ex.Message + "'", MessageLevel.LL_ERROR);
                be.FixMessage();
                ok = false;
            }
            return ok;
          
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "ESTOCKUserDataAction";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        #endregion
    }
}
