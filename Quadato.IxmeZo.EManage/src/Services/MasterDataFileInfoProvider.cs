/*
 * Walks the directories of each master-data category to count files or to build MasterDataFileInfo
 * objects for them, reporting progress and stopping on cancellation. Each category's path is
 * resolved through PathMap and stored in CurrentCategoryPath, which the recursive walk then reads
 * as the root for every file info. A category is skipped if it is excluded or if its resolved
 * directory was already visited under another category. In that case the first category in
 * dictionary order owns the directory.
 */
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EManage.Interfaces;
using Quadato.IxmeZo.EManage.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quadato.IxmeZo.EManage.Services
{
    public class MasterDataFileInfoProvider : IMasterDataFileInfoProvider
    {
        /// <summary>
        /// Shared state between GetMasterDataFileInfos and GetMdFileInfoRecursive. It must be set
        /// before the recursion starts, because every file info built during the walk records it.
        /// </summary>
        private string CurrentCategoryPath { get; set; }
        private readonly Progress progress;

        public MasterDataFileInfoProvider(Progress progress)
        {
            this.progress = progress;
        }

        public int GetMasterDataFileCount(Dictionary<MasterDataPath, string> mdPathDict, List<MasterDataPath> excludedMdPath)
        {
            int counter = 0;
            // Compares resolved paths, not categories. Two categories that map to the same
            // directory are therefore counted only once.
            List<string> seenPaths = new List<string>();
            foreach (MasterDataPath mdPath in mdPathDict.Keys)
            {
                if (progress.Canceled()) break;

                CurrentCategoryPath = PathMap.SubstitutePath(mdPathDict[mdPath]);
                if (excludedMdPath.Contains(mdPath) || seenPaths.Contains(CurrentCategoryPath))
                {
                    progress.Step(1);
                    continue;
                }

                if (Directory.Exists(CurrentCategoryPath))
                {
                    // Counts files in every subdirectory, including symbol files.
                    // GetMasterDataFileInfos drops symbol files, so this count can be larger than
                    // the list it returns.
                    counter += Directory.GetFiles(CurrentCategoryPath, "*", SearchOption.AllDirectories).Length;
                }
                seenPaths.Add(CurrentCategoryPath);
            }
            return counter;
        }
        public List<MasterDataFileInfo> GetMasterDataFileInfos(Dictionary<MasterDataPath, string> mdPathDict, List<MasterDataPath> excludedMdPath)
        {
            List<MasterDataFileInfo> fileInfos = new List<MasterDataFileInfo>();
            List<string> seenPaths = new List<string>();
            foreach (MasterDataPath mdPath in mdPathDict.Keys)
            {
                if (progress.Canceled()) break;

                CurrentCategoryPath = PathMap.SubstitutePath(mdPathDict[mdPath]);
                if (excludedMdPath.Contains(mdPath) || seenPaths.Contains(CurrentCategoryPath))
                {
                    progress.Step(1);
                    continue;
                }
                GetMdFileInfoRecursive(mdPath, CurrentCategoryPath, ref fileInfos);
                seenPaths.Add(CurrentCategoryPath);
                progress.Step(1);
            }
            return fileInfos;
        }


        /// <summary>
        /// Depth-first walk: a directory's own files are handled before its subdirectories. A
        /// missing directory is skipped silently. Cancellation returns early and leaves fileInfos
        /// only partly filled.
        /// </summary>
        private void GetMdFileInfoRecursive(MasterDataPath mdPath, string currentdir, ref List<MasterDataFileInfo> fileInfos)
        {
            if (!Directory.Exists(currentdir))
            {
                return;
            }
            if (progress.Canceled()) { return; }
            string[] files = Directory.GetFiles(currentdir);

            foreach (string file in files)
            {
                if (progress.Canceled()) { return; }
                progress?.SetActionText(file);

                MasterDataFileInfo fileInfo = new MasterDataFileInfo(new FileInfo(file), mdPath, CurrentCategoryPath);
                if (!fileInfo.IsSymbolFile())
                {
                    fileInfos.Add(fileInfo);
                }
                // Progress is stepped once per file, including symbol files that are not added.
                progress?.Step(1);
            }
            // Get subdirectory information
            string[] subdirs = Directory.GetDirectories(currentdir);
            foreach (string subdir in subdirs)
            {
                if (progress.Canceled()) { return; }
                GetMdFileInfoRecursive(mdPath, subdir, ref fileInfos);
            }
            return;
        }
    }
}
