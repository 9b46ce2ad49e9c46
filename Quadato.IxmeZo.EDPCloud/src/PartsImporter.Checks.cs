/*
 * Checks the current project before insert operations and reports the first problem found as an
 * error in a Result. The base check needs an edited object with a writable project and yields that
 * project's link file path as the id. The macro check runs the base check first, then validates
 * the representation type text.
 */
using Quadato.DorvaLix.DataModel;
using static Quadato.DorvaLix.DataModel.MasterData.WindowMacro.Enums;
using System;

namespace Quadato.IxmeZo.EDPCloud
{
    public partial class PartsImporter
    {
        private static Result CheckProjectForInsertFunctionalities(out string projectId)
        {
            var result = new Result();
            // Set first so that the out value is empty on every error return.
            projectId = string.Empty;
            Project project = Helper.GetCurrentlyEditedObject()?.Project;
            if (project == null)
            {
                return result.AddErrorMessage(Resources.IDS_ERR_NO_ACTIVE_PROJECT);
            }

            if (project.IsReadOnly)
            {
                return result.AddErrorMessage(Resources.IDS_ERR_READONLY_PROJECT);
            }

            projectId = project.ProjectLinkFilePath;
            return result;
        }

        private static Result CheckProjectForInsertMacroFunctionalities(string hash, string locator, string repType)
        {
            var result = CheckProjectForInsertFunctionalities(out string projectId);
            if (result.IsNotValid)
            {
                return result;
            }

            int representationType;
            // "-1" passes without an enum lookup, "3" passes only if 3 is a defined
            // RepresentationType, and "x" fails parsing.
            if (!int.TryParse(repType, out representationType) ||
                (representationType != -1 && !Enum.IsDefined(typeof(RepresentationType), representationType)))
            {
                return result.AddErrorMessage(Resources.IDS_INVALID_REPRESENTATION_TYPE);
            }

            return result;
        }
    }
}
