/*
 * The other half of StartEDPConfiguratorOnSelectionAction: the portal connection the configurator dialog starts from,
 * and adding a configured part to the project when the project lacks it.
 */
using System;

using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.QuariLio.EData;
using Quadato.SOA.Utils;

namespace Quadato.QuariLio.EdpAdapter
{
    public partial class StartEDPConfiguratorOnSelectionAction
    {
        /// <summary>
        /// Sets portalUrl to the portal's address and logs in with the user's portal settings. On a failed login it
        /// shows an error box and returns false.
        /// </summary>
        internal Boolean getDataPortalConnection(ref string portalUrl)
        {
            portalUrl = DataPortalUtils.GetLoginPortalLink();
            PortalLogin.loginAndUpdateUrl(portalUrl);
            if (PortalLogin.loginSuccessful() == true)
            {
                return true;
            }
            EMessageBox.ShowError(null, IxmeZo.EdpAdapter.Properties.Resources.LoginFailed, IxmeZo.EdpAdapter.Properties.Resources.Error);
            return false;
        }

        /// <summary>
        /// Adds the part as an article of the project, with its master data, unless the project holds it already.
        /// </summary>
        internal void addPartToProject(Project project, string partNr)
        {
            if (Find_ArticleObject(partNr, project) == null)
            {
                using (LockingStep lockStep = new LockingStep())
                {
                    using (UndoStep undoStep = new UndoManager().CreateUndoStep())
                    {
                        Article article = new Article(project, partNr, "1");
                        article.LockObject();
                        article.LoadFromMasterdata();
                        undoStep.CloseUndo();
                    }
                }
            }
        }
    }
}
