// Host stand-in: the configurator bridge's services (part 003; not the real platform): licences (the host's licence
// always refuses), projects, stored configurations, generation by a host action, decisions (no user: the defaults),
// settings encoding, texts, the ribbon. The bridge's types live in the global namespace, as the add-ins see them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.EC.Contracts.Common;
using Quadato.EC.Contracts.Generator;
using Quadato.EC.Contracts.KeyValue;

public partial class XEcTLicenseManager : ILicenseManager
{
    public bool CheckModuleLicense(EModuleType moduleType)
    {
        return false;
    }

    public static bool IsLicenseUsed(EModuleType moduleType)
    {
        return false;
    }

    public static bool IsEducationLicense()
    {
        return false;
    }
}

public partial class XEcEduKeyProvider
{
    /// <summary>The key of an education licence; none here.</summary>
    public string GetKey()
    {
        return "";
    }
}

public partial class XEcTEntityRepository : IEntityRepository
{
    public bool WriteData(int nType, Guid guidKey, byte[] anData)
    {
        return false;
    }

    public byte[] ReadData(int nType, Guid guidKey)
    {
        return null;
    }

    public Dictionary<Guid, byte[]> ReadData(int type)
    {
        return new Dictionary<Guid, byte[]>();
    }

    /// <summary>The storage needs the module's licence, which the host refuses.</summary>
    public bool IsStorageAvailable(out string displayMessage)
    {
        displayMessage = "No licence for the configurator's storage.";
        return false;
    }
}

public partial class XEcTProjectService : IProjectService
{
    /// <summary>A relative project name lies in $(MD_PROJECTS).</summary>
    public static string AddPathToPrjName(string strProjectName)
    {
        return Path.IsPathRooted(strProjectName) ? strProjectName : Path.Combine(PathMap.SubstitutePath("$(MD_PROJECTS)"), strProjectName);
    }

    public List<string> getOpenProjects(EProjectType projectType)
    {
        return new ProjectManager().OpenProjects
            .Where(p => projectType == EProjectType.ProjectType_All || (p.TypeOfProject == Project.ProjectType.Macro) == (projectType == EProjectType.Macro))
            .Select(p => p.ProjectLinkFilePath).ToList();
    }

    /// <summary>Creates an empty project file (the stand-in keeps no template data) and opens it.</summary>
    public bool createProject(string projectName, string templateName)
    {
        string path = AddPathToPrjName(projectName);
        if (File.Exists(path))
            return false;
        File.WriteAllText(path, "");
        return OpenProject(path);
    }

    public bool OpenProject(string projectFullPath)
    {
        try { return new ProjectManager().OpenProject(projectFullPath) != null; }
        catch (BaseException) { return false; }
    }

    public bool IsValidProject(string prjName)
    {
        return File.Exists(AddPathToPrjName(prjName));
    }

    public bool IsValidSchematicProject(string prjName)
    {
        Project project = IsValidProject(prjName) ? new ProjectManager().GetProject(AddPathToPrjName(prjName)) : null;
        return IsValidProject(prjName) && (project == null || project.TypeOfProject == Project.ProjectType.Schematic);
    }

    /// <summary>The stand-in knows no project archive format: nothing is restored ("").</summary>
    public string RestoreProjectIntoDirectoryFromArchive(string projectName, string projectDir, string archivePath)
    {
        return "";
    }
}

/// <summary>Configurations stored in the project's folder (&lt;project&gt;.edb/EC/Configuration.bin).</summary>
public partial class XEcTConfigurationRepository : IConfigurationRepository
{
    private static string FileOf(string storageProjectName)
    {
        return Path.Combine(Path.ChangeExtension(XEcTProjectService.AddPathToPrjName(storageProjectName), "edb"), "EC", "Configuration.bin");
    }

    public void StoreConfiguration(string storageProjectName, byte[] configurationData)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FileOf(storageProjectName)));
        File.WriteAllBytes(FileOf(storageProjectName), configurationData);
    }

    public byte[] GetConfigurationDataOrNull(string storageProjectName)
    {
        return File.Exists(FileOf(storageProjectName)) ? File.ReadAllBytes(FileOf(storageProjectName)) : null;
    }
}

public static partial class XecRibbonEnabler
{
    public static bool EnableMenu { get; set; }
}

/// <summary>Generation: the host's generator is the registered action "EcGenerateProjectAction"; it leaves "_result".</summary>
public static partial class XEcGenerationHelper
{
    public static void Generate(ActionCallingContext ctx)
    {
        GenerateWithAction("EcGenerateProjectAction", ctx);
    }

    public static void GenerateWithAction(string strAction, ActionCallingContext ctx)
    {
        new CommandLineInterpreter().Execute(strAction, ctx);
    }
}

/// <summary>The host's file and folder choosers; without a user the given defaults are chosen.</summary>
public static partial class XEcDecisionHelper
{
    public static string SelectFile(string strFolder, string strExtensions, string strFile)
    {
        return string.IsNullOrEmpty(strFile) ? "" : Path.Combine(strFolder ?? "", strFile);
    }

    public static string SelectFolder(string strFolder, string strTitle)
    {
        return strFolder ?? "";
    }
}

/// <summary>Settings stored encoded (the stand-in encodes as base64; not the host's encryption).</summary>
public static partial class XEcSettingsHelper
{
    public static string encryptString(string strValue)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(strValue ?? ""));
    }

    public static string decryptString(string strValue)
    {
        try { return Encoding.UTF8.GetString(Convert.FromBase64String(strValue ?? "")); }
        catch (FormatException) { return ""; }
    }
}

/// <summary>The bridge's texts ("%1" is replaced by the caller).</summary>
public static partial class XEcResstringProvider
{
    public static string GetErrMissingParameter() { return "Parameter '%1' is missing."; }
    public static string GetErrLicSilentmode() { return "No licence for the silent mode."; }
    public static string GetPrjtypeNotMacroMessage() { return "Project '%1' is not a macro project."; }
    public static string GetPrjOpenFailedMessage() { return "Project '%1' could not be opened."; }
    public static string GetTimeoutMessage() { return "The configurator did not answer in time."; }
    public static string GetMenuNode() { return "Configurator"; }
    public static string GetMenuConfigurator() { return "Project builder"; }
    public static string GetMenuDesigner() { return "Designer"; }
    public static string GetPatErrorMessage(int nStatusCode) { return "The personal access token was refused (HTTP " + nStatusCode + ")."; }
}
