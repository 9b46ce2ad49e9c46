/*
 * Flattens a MasterDataSchemeInfo into plain strings for JSON transport.
 */
using Quadato.DorvaLix.Base;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
  public class MasterDataSchemeInfoDto
  {
    public string Name { get; set; }
    public string Description { get; set; }
    public Dictionary<MasterDataPath, string> Data { get; set; }

    /// <summary>
    /// Leaves every property null.
    /// </summary>
    public MasterDataSchemeInfoDto()
    {
    }

    /// <summary>
    /// Name must not be null, since its InternalString is read directly; a null Description gives a
    /// null string. Data shares the source's dictionary instance.
    /// </summary>
    public MasterDataSchemeInfoDto(MasterDataSchemeInfo masterDataSchemeInfo)
    {
      Name = masterDataSchemeInfo.Name.InternalString;
      Description = masterDataSchemeInfo.Description?.InternalString;
      Data = masterDataSchemeInfo.Data;
    }
  }
}
