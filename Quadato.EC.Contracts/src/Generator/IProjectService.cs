/*
 * Contract for listing, creating, opening, validating and restoring projects, filtered or checked
 * by project type.
 */
using System.Collections.Generic;

namespace Quadato.EC.Contracts.Generator
{
    /// <summary>
    /// Schematic and Macro are aliases sharing values 1 and 2 with the ProjectType_ names, so
    /// either spelling compares equal.
    /// </summary>
    public enum EProjectType
    {
        ProjectType_All = 0,
        ProjectType_Schemactic = 1,
        ProjectType_Macro = 2,
        Schematic = ProjectType_Schemactic,
        Macro = ProjectType_Macro
    }

    public interface IProjectService
    {
        List<string> getOpenProjects(EProjectType projectType);

        bool createProject(string projectName, string templateName);

        bool OpenProject(string projectFullPath);

        bool IsValidProject(string prjName);

        bool IsValidSchematicProject(string prjName);

        string RestoreProjectIntoDirectoryFromArchive(string projectName, string projectDir, string archivePath);
    }
}
