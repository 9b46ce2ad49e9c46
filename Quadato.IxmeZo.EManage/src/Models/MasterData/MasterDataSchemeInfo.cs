/*
 * Describes a master data scheme: localized name and description, a read-only flag, and folder
 * strings keyed by path.
 */
using Quadato.DorvaLix.Base;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class MasterDataSchemeInfo
    {
        /// <summary>
        /// The dictionary reference is stored as given, so later changes by the caller show through
        /// Data.
        /// </summary>
        public MasterDataSchemeInfo(MultiLangString name, MultiLangString description, bool readOnly, Dictionary<MasterDataPath, string> data)
        {
            Name = name;
            Description = description;
            ReadOnly = readOnly;
            Data = data;
        }

        public MultiLangString Name { get; set; }
        public MultiLangString Description { get; set; }
        public bool ReadOnly { get; set; }
        public Dictionary<MasterDataPath, string> Data { get; set; }
    }
}
