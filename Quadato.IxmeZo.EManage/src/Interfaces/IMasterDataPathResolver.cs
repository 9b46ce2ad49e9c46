/*
 * Turns a master data path enum value into a path string.
 */
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.MasterData;

namespace Quadato.IxmeZo.EManage.Interfaces
{
  public interface IMasterDataPathResolver
  {
    string ResolvePath(MasterDataPath masterDataPath);
  }
}
