// Host stand-in (not the real platform): the parts services (the active parts database is the file named by the setting
// USER.PartsManagementGui.Database; parts are selected from it, not from the project), device-list import and DXF/DWG import,
// recorded in memory.
using System.Collections.Generic;
using System.IO;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.DorvaLix.HEServices
{
    public partial class PartsService
    {
        public enum ImportMode { AddUpdate = 0, UpdateOnly = 1, AddOnly = 2 }

        public enum PartsDatabaseType { Normal = 0, SQLServer = 1 }

        public PartsDatabaseType ActivePartsDatabase
        {
            get { return PartsDatabaseType.Normal; }
        }

        public string PartsDatabase
        {
            get { return new Settings().GetStringSetting("USER.PartsManagementGui.Database", 0); }
        }

        public void UpgradePartsDb(string strDatabase) { }

        /// <summary>True when parts are selected from the project (then placing from the parts database is refused).</summary>
        public bool IsPartsSelectionOnProject(Project project, ref string strDescription)
        {
            return false;
        }

        public bool IsPartsSelectionOnPartsDatabase(Project project, ref string strDescription)
        {
            return true;
        }
    }

    public partial class DeviceService
    {
        public enum Format { AcadXLSX = 0 }

        public void ImportDeviceList(Project project, string strFile, Format format)
        {
            if (!File.Exists(strFile))
                throw new BaseException("File not found: " + strFile, MessageLevel.Error);
        }
    }

    public partial class Import
    {
        public void DXFDWGFiles(string strProject, string strSourceFolder, string strTargetFolder, string strScheme) { }
    }
}
