/*
 * Turns a master-data category into a concrete path: the replaceable MDPathVariableMapper supplies
 * a path variable, and PathMap substitutes it. The mapper defaults to
 * MasterDataPathVariableMapper.
 */
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EManage.Interfaces;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.MasterData;

namespace Quadato.IxmeZo.EManage.Services
{
    public class MasterDataPathResolver : IMasterDataPathResolver
    {
        public IMasterDataTypeToPathVariableMapper MDPathVariableMapper { get; set; }
        public MasterDataPathResolver()
        {
            MDPathVariableMapper = new MasterDataPathVariableMapper();
        }

        public string ResolvePath(MasterDataPath masterDataPath)
        {
            string pathVariable = MDPathVariableMapper.GetPathVariable(masterDataPath);
            return PathMap.SubstitutePath(pathVariable);
        }


    }
}
