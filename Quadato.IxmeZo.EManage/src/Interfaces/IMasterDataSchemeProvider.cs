/*
 * Supplies the list of master data schemes and the default one.
 */
using Quadato.IxmeZo.EManage.Models.MasterData;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EManage.Interfaces
{
    public interface IMasterDataSchemeProvider
    {
        List<MasterDataSchemeInfo> GetAll();
        MasterDataSchemeInfo GetDefault();
    }
}
