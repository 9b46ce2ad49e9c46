/*
 * Loads a manifest XML that lists packages, and exposes their items for counting, listing and
 * download. loadManifest reads each package node. A node with a non-empty manifest attribute is
 * fetched from a URL built by the ManifestStore; any other node's items are read from its first
 * child. Packages accumulate in m_manifestPackages across loadManifest calls. The other members
 * read that list, and some drop duplicate locators.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Quadato.DorvaLix.Base;
using LorroVo.Utils.Properties;
using Quadato.SOA.Utils;
using System.Windows.Forms;

namespace LorroVo.Utils
{
    public class Manifest
    {
        private List<Package> m_manifestPackages = new List<Package>();

        /// <summary>
        /// Counts only items with a non-empty locator, while NumFilesToLoad counts every item.
        /// </summary>
        public int NFiles
        {
            get
            {
                int numFiles = 0;
                foreach (Package pkg in m_manifestPackages)
                {
                    numFiles += pkg.NFiles;
                }

                return numFiles;
            }
        }

        /// <summary>
        /// Sums each package's count with no de-duplication, so a locator present in two packages
        /// counts twice, unlike in getNewFiles.
        /// </summary>
        public int getNewFilesCount()
        {
            var numFiles = 0;
            foreach (Package pkg in m_manifestPackages)
            {
                numFiles += pkg.getNewFileCount();
            }

            return numFiles;
        }

        /// <summary>
        /// Keeps the first item per locator across packages, using an ordinal, case-sensitive
        /// match. Only items whose local file state is not LocalFileExistEqual are considered.
        /// </summary>
        public List<PackageItem> getNewFiles()
        {
            List<PackageItem> retList = new List<PackageItem>();
            foreach (Package pkg in m_manifestPackages)
            {
                foreach (PackageItem pi in pkg.getNewFiles())
                {
                    if (!IsFileAlreadyInList(retList, pi.Locator))
                    {
                        retList.Add(pi);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Same de-duplication by locator as getNewFiles, but over every item regardless of its
        /// local file state.
        /// </summary>
        public List<PackageItem> getAllFiles()
        {
            List<PackageItem> retList = new List<PackageItem>();
            foreach (Package pkg in m_manifestPackages)
            {
                foreach (PackageItem pi in pkg.Items)
                {
                    if (!IsFileAlreadyInList(retList, pi.Locator))
                    {
                        retList.Add(pi);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Returns a new list holding the same Package objects, so changing the list leaves the
        /// manifest's own list untouched.
        /// </summary>
        internal List<Package> getAllPackages()
        {
            List<Package> retList = new List<Package>();
            foreach (Package pkg in m_manifestPackages)
            {
                retList.Add(pkg);
            }

            return retList;
        }

        /// <summary>
        /// A linear scan, so building a de-duplicated list costs time quadratic in the number of
        /// items.
        /// </summary>
        private bool IsFileAlreadyInList(List<PackageItem> pcksList, string itemLocator)
        {
            foreach( PackageItem pkg in pcksList )
            {
                if (pkg.Locator.Equals(itemLocator))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Concatenates each package's descriptions in order, without de-duplication.
        /// </summary>
        public List<String> ItemDescriptions
        {
            get
            {
                List<String> itemDescs = new List<String>();
                foreach (Package pkg in m_manifestPackages)
                {
                    itemDescs.AddRange(pkg.ItemDescriptions);
                }
                return itemDescs;
            }
        }

        /// <summary>
        /// Returns the number of items added, 0 when the manifest has no package nodes, and -1
        /// after showing an error box when anything throws. Packages added before an exception stay
        /// in the list.
        /// </summary>
        public int loadManifest(ManifestStore ms, String manifestFile, ExceptionCollector ec, Quadato.DorvaLix.Base.Progress prg, string p8partnr = "")
        {
            int numFiles = 0;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(manifestFile);
                XmlNodeList packages = xmlDoc.SelectNodes("//manifest/packages/package");

                if (packages.Count == 0)
                {
                    Helper.FixMessage(Resources.IDS_ERR_MANIFEST_EMPTY,
                        MessageLevel.Error);
                    return 0;
                }


                foreach (XmlNode package in packages)
                {
                    // Each package node opens a progress part with an equal share. It is closed at
                    // the end of the iteration, or before an empty local package is skipped.
                    if (prg != null)
                    {
                        var progressPercent = (double)100; progressPercent /= packages.Count;
                        prg.BeginPart(progressPercent, "");
                    }

                    // A package node without attributes adds nothing but still closes its progress
                    // part.
                    if (package.Attributes.Count > 0)
                    {
                        if (package.Attributes["manifest"] != null && package.Attributes["manifest"].Value != string.Empty)
                        {
                            var pkg = new Package();
                            pkg.Manifest = package.Attributes["manifest"].Value;

                            if (package.Attributes["key"] != null)
                            {
                                pkg.Key = package.Attributes["key"].Value;
                            }

                            if (pkg.Key == "")
                            {
                                if (package.Attributes["key"] != null)
                                {
                                    pkg.Key = package.Attributes["key"].Value;
                                }
                            }

                            if (package.Attributes["altkey"] != null)
                            {
                                pkg.AltKey = package.Attributes["altkey"].Value;
                            }

                            string url = ms.getManifestUrl(pkg.Manifest);

                            // The constructor sets Key to an empty string, so the parameter is
                            // always appended; it is empty when the node has no key.
                            if (pkg.Key != null)
                            {
                                url = url + "&partnr=" + pkg.Key;
                            }

                            // Download and parse errors go to ec and are not thrown, so the
                            // package is added even if none of its items loaded.
                            pkg.load(url, ec);
                            // A p8partnr attribute on the node wins over the argument, which
                            // serves as the default.
                            pkg.setP8PartNr(package.Attributes["p8partnr"] != null ? package.Attributes["p8partnr"].Value : p8partnr);

                            m_manifestPackages.Add(pkg);
                            numFiles += pkg.Items.Count;
                        }
                        else
                        {
                            // this is a "lokal" package, with included items
                            Package pkg = new Package();
                            if (package.Attributes["manifest"] != null)
                            {
                                pkg.Manifest = package.Attributes["manifest"].Value;
                            }

                            if (package.Attributes["key"] != null)
                            {
                                pkg.Key = package.Attributes["key"].Value;
                            }

                            if (pkg.Key == "")
                            {
                                if (package.Attributes["key"] != null)
                                {
                                    pkg.Key = package.Attributes["key"].Value;
                                }
                            }

                            if (package.Attributes["altkey"] != null)
                            {
                                pkg.AltKey = package.Attributes["altkey"].Value;
                            }

                            List<PackageItem> itemList = new List<PackageItem>();

                            // A local package must have a first child that itself has children;
                            // those children are the item nodes. Otherwise an error is raised and
                            // the package is skipped without being added.
                            if (package.ChildNodes.Count == 0 || package.ChildNodes[0].ChildNodes.Count == 0)
                            {
                                Helper.FixMessage(string.Format(Resources.IDS_ERR_MANIFEST_PACKAGE_EMPTY, pkg.Key), MessageLevel.Error);
                                if (prg != null)
                                {
                                    prg.EndPart();
                                    if (prg.Canceled())
                                        break;
                                }
                                continue;
                            }

                            foreach (XmlNode item in package.ChildNodes[0].ChildNodes)
                            {
                                // Nodes for which create returns null are dropped.
                                PackageItem pitem = PackageItem.create(item);
                                if (pitem != null)
                                {
                                    itemList.Add(pitem);
                                }
                            }

                            pkg.Items = itemList;
                            pkg.setP8PartNr(package.Attributes["p8partnr"] != null ? package.Attributes["p8partnr"].Value : p8partnr);

                            m_manifestPackages.Add(pkg);
                            numFiles += pkg.Items.Count;
                        }
                    }

                    if (prg != null)
                    {
                        prg.EndPart();
                        // Cancelling stops after the current package and returns the count reached
                        // so far.
                        if( prg.Canceled() )
                            break;
                    }
                }

            }
            catch (Exception e)
            {
                var errmsg = string.Format(Resources.LoadingConfigXFailedD, manifestFile);
                EMessageBox.ShowError(null, errmsg + " (" + e.Message + ")", Resources.ErrorTitle);
                numFiles = -1;
            }

            return numFiles;
        }

        public List<Package> ManifestPackages
        {
            get { return m_manifestPackages; }
            set { m_manifestPackages = value; }
        }

        /// <summary>
        /// Counts every item, including those with empty locators.
        /// </summary>
        public int NumFilesToLoad()
        {
            int numFiles = 0;
            foreach( Package pcks in this.ManifestPackages )
            {
                numFiles += pcks.Items.Count;
            }

            return numFiles;
        }
    }
}
