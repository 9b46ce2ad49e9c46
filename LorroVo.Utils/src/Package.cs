/*
 * Represents one part package: its key, alternative key, manifest name, P8PartNr and item list.
 * Items either come from load, which downloads and parses a package XML, or are assigned by
 * Manifest for packages listed inline. The other members count and filter the items by locator and
 * local file state.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using Quadato.DorvaLix.Base;
using LorroVo.Utils.Properties;
using Quadato.SOA.Utils;
using System.Windows.Forms;

namespace LorroVo.Utils
{
    public class Package
    {
        private string m_key;
        private string m_altkey;
        private string m_manifest;
        private string m_p8partnr;

        private List<PackageItem> m_items = new List<PackageItem>();

        public Package()
        {
            m_key = string.Empty;
            m_altkey = string.Empty;
            m_manifest = string.Empty;
        }

        /// <summary>
        /// Builds one "locator (type)" entry per item with a non-empty locator.
        /// </summary>
        public List<String> ItemDescriptions
        {
            get
            {
                List<String> retList = new List<String>();
                foreach (PackageItem pitem in m_items)
                {
                    if (pitem.Locator != "")
                    {
                        retList.Add(pitem.Locator + " (" + pitem.Type + ")");
                    }
                }

                return retList;
            }
        }

        /// <summary>
        /// Counts items with a non-empty locator.
        /// </summary>
        public int NFiles
        {
            get
            {
                var retList = new List<String>();
                int num = 0;
                foreach( PackageItem pitem in m_items )
                {
                    if( pitem.Locator != "" )
                    {
                        num++;
                    }
                }

                return num;
            }
        }

        /// <summary>
        /// Checks for a null locator rather than an empty one, so an item with locator "" can still
        /// be counted here but not in NFiles.
        /// </summary>
        public int getNewFileCount()
        {
            int num = 0;
            foreach (PackageItem pitem in m_items)
            {
                if (pitem.Locator != null && pitem.getFileState() != PackageItem.FileState.LocalFileExistEqual )
                {
                    num++;
                }
            }

            return num;
        }

        /// <summary>
        /// Every load uses the same fixed name in the temp folder, so each download replaces the
        /// previous file.
        /// </summary>
        private String getTmpFileName( )
        {
            return System.IO.Path.GetTempPath() + "package.xml";
        }

        /// <summary>
        /// Downloads the package XML to the temp file, checks it, and appends each item under
        /// package/items/item to the existing items. Any failure, including a failed XML check,
        /// goes to ec with an empty key instead of propagating.
        /// </summary>
        public void load( String packageFile, ExceptionCollector ec)
        {
            try
            {
                String tempFile = getTmpFileName();
                Web.downloadFile(new Uri(packageFile), tempFile, null);

                XmlMessage xmlVerify = new XmlMessage(tempFile, true, packageFile);
                if (!xmlVerify.HasMessage)
                {

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(tempFile);

                    foreach (XmlNode item in xmlDoc.SelectNodes("//package/items/item"))
                    {
                        PackageItem pitem = PackageItem.create(item);
                        if (pitem != null)
                        {
                            m_items.Add(pitem);
                        }
                    }
                }
                else
                {
                    throw new BaseException(xmlVerify.Message, MessageLevel.Error);
                }
            }
            catch(Exception ex)
            {
                ec.add("", ex);
            }
        }

        public List<PackageItem> Items
        {
            get
            {
                return m_items;
            }
            set { m_items = value; }
        }

        public string Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
            }
        }

        public string AltKey
        {
            get
            {
                return m_altkey;
            }
            set
            {
                m_altkey = value;
            }
        }

        public string Manifest
        {
            get
            {
                return m_manifest;
            }
            set
            {
                m_manifest = value;
            }
        }

        public String P8PartNr
        {
            get
            {
                return m_p8partnr;
            }
            set
            {
                m_p8partnr = value;
            }
        }

        /// <summary>
        /// Items whose local file state is not LocalFileExistEqual, in list order.
        /// </summary>
        public List<PackageItem> getNewFiles()
        {
            List<PackageItem> pckItems = new List<PackageItem>();
            foreach( PackageItem item in m_items )
            {
                if( item.getFileState() != PackageItem.FileState.LocalFileExistEqual )
                {
                    pckItems.Add(item);
                }
            }

            return pckItems;
        }

        /// <summary>
        /// Only items present at the time of the call receive the number, so it must be called
        /// after the items are loaded or assigned.
        /// </summary>
        public void setP8PartNr( String p8partnr)
        {
            this.P8PartNr = p8partnr;
            foreach( PackageItem i in m_items )
            {
                // only set part number for partxml as this will overwrite part number information in md5 file for 3d or macros
                if (i.Type == "partxml")
                    i.P8PartNr = p8partnr;
            }
        }
    }
}
