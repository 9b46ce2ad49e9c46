/*
 * Turns a map of master data paths to folders into file information or a file count, leaving out
 * the paths in the excluded list.
 */
using Quadato.IxmeZo.EManage.Models;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EManage.Interfaces
{
  public interface IMasterDataFileInfoProvider
  {
    List<MasterDataFileInfo> GetMasterDataFileInfos(Dictionary<MasterDataPath, string> mdPathDict, List<MasterDataPath> excludedMdPath);
      
    /// <summary>
    /// Takes the same inputs as GetMasterDataFileInfos but returns only the number of files.
    /// </summary>
    int GetMasterDataFileCount(Dictionary<MasterDataPath, string> mdPathDict, List<MasterDataPath> excludedMdPath);
  }
}
