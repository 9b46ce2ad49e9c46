/*
 * Platform operations: back up and restore a project, delete downloaded files, and run a named
 * generic action.
 */
using System.Collections.Generic;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EManage.Utilities;

namespace Quadato.IxmeZo.EManage.Interfaces
{
  public interface IPlatformService
  {
    bool BackupProject(string projectFullPath, string destinationPath, string archiveFileName);
    bool RestoreProject(string folder, string projectPath);
    void RemoveDownloadedFiles(List<string> downloadPaths);

    /// <summary>
    /// The caller's JSON string is passed by ref so the implementation can replace it; the bool
    /// carries the outcome separately.
    /// </summary>
    bool ExecuteGenericAction(string action, ActionCallingContext callingContext, ref string resultJson);
  }
}
