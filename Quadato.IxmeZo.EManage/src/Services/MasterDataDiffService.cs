/*
 * Compares local master-data files with cloud items by hash and returns only the entries that
 * differ. Cloud items are first put into a dictionary keyed by hash. Each local non-symbol file
 * then takes its matching cloud item and removes it from the dictionary. A diff is kept only when
 * its state is not Equal. Cloud items still left in the dictionary have no local counterpart, and
 * each becomes a cloud-only diff. The isUpload flag is passed unchanged to every diff.
 */
using Quadato.IxmeZo.EManage.Interfaces;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.MasterData;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EManage.Services
{
    public class MasterDataDiffService
    {
        public List<MasterDataDiff> ComputeDiff(List<MasterDataFileInfo> masterDataFileInfos, List<MasterDataItemResponse> masterDataItemResponses, bool isUpload)
        {
            List<MasterDataDiff> diffItems = new List<MasterDataDiff>();
            Dictionary<string, MasterDataItemResponse> cloudItemDictionary = GetCloudItemDictionary(masterDataItemResponses);
            foreach (var localMD in masterDataFileInfos)
            {
                // Symbol files are never matched. A cloud item with the same hash as a symbol file
                // stays in the dictionary and is reported as cloud-only.
                if (localMD.IsSymbolFile()) continue;
                string hash = localMD.GetHash();
                MasterDataItemResponse cloudItem = null;
                if (cloudItemDictionary.ContainsKey(hash))
                {
                    cloudItem = cloudItemDictionary[hash];
                    // Removing the match marks it as used, so the second loop sees only unmatched
                    // items. A later local file with the same hash gets a null cloud item.
                    cloudItemDictionary.Remove(hash);
                }

                MasterDataDiff mdDiff = new MasterDataDiff(localMD, cloudItem, isUpload);
                if (mdDiff.DiffState != DiffState.Equal)
                {
                    diffItems.Add(mdDiff);
                }
            }

            // all items that have been left in the dictionary represent files that are currently stored on cloud but not existing locally
            foreach (string hash in cloudItemDictionary.Keys)
            {
                var cloudItem = cloudItemDictionary[hash];
                diffItems.Add(new MasterDataDiff(cloudItem, isUpload));
            }

            return diffItems;
        }

        /// <summary>
        /// Converts the response items to a Dictionary for improved perfomance
        /// </summary>
        private Dictionary<string, MasterDataItemResponse> GetCloudItemDictionary(List<MasterDataItemResponse> cloudMasterDataItems)
        {
            var cloudItemDict = new Dictionary<string, MasterDataItemResponse>();
            foreach (var masterDataItem in cloudMasterDataItems)
            {
                string hash = masterDataItem.GetHash();
                // When several cloud items share a hash, only the first one in the list is kept;
                // the later ones are ignored.
                if (!cloudItemDict.ContainsKey(hash))
                {
                    cloudItemDict.Add(masterDataItem.GetHash(), masterDataItem);
                }
            }
            return cloudItemDict;
        }

    }
}
