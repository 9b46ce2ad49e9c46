/*
 * Describes one local file to upload as a master data item: its path, category, item path, entity
 * id, edit time, extract flag, original name and size. Everything is set in the constructor.
 */
namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class MasterDataItemUploadPayload
    {
        public MasterDataItemUploadPayload(string filePath, string masterDataCategory, string masterDataItemPath,
            string masterDataEntityId, string lastEdited, bool shouldExtract, string masterDataOriginalName, long size)
        {
            FilePath = filePath;
            MasterDataCategory = masterDataCategory;
            MasterDataItemPath = masterDataItemPath;
            MasterDataEntityId = masterDataEntityId;
            LastEdited = lastEdited;
            ShouldExtract = shouldExtract;
            MasterDataOriginalName = masterDataOriginalName;
            Size = size;
        }

        public string FilePath { get; set; }
        public string MasterDataCategory { get; set; }
        public string MasterDataItemPath { get; set; }
        public string MasterDataEntityId { get; set; }
        /// <summary>
        /// A string here, unlike the DateTime LastEdited on the response model, so the caller
        /// chooses the text format.
        /// </summary>
        public string LastEdited { get; set; }
        public bool ShouldExtract { get; set; }
        /// <summary>
        /// Get-only, so the original name can be set only through the constructor.
        /// </summary>
        public string MasterDataOriginalName { get; }
        public long Size { get; set; }
    }
}
