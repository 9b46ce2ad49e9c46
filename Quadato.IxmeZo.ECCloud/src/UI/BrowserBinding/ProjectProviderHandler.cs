/*
 * Exposes project operations to the browser through COM, passing strings, JSON and base64. Each
 * query and action goes through the IProjectService found in InstanceRegistry or through the
 * project manager, and the calls that change or read the data model run on the main-thread
 * dispatcher. The zip export builds a temp folder whose library subfolder gets a macros folder
 * from PrepareMacros plus a copy of the project's EC folder. That folder is then zipped to lib.zip
 * and returned as base64. The ExportMode picked by each public wrapper decides whether macros are
 * exported as-is, renamed to checksums, or left out.
 */
using Quadato.EC.Contracts.Common;
using Quadato.EC.Contracts.Generator;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.Gui;
using Quadato.IxmeZo.EC;
using Eplan.Net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class ProjectProviderHandler
    {
        /// <summary>
        /// Selects how PrepareMacros fills the macros folder: plain export, export renamed by
        /// checksum, or no macros.
        /// </summary>
        private enum ExportMode
        {
            ExportMacros,
            ExportHashedMacros,
            ExportCogineerDataOnly
        }

        public string GetNamesOfOpenSchematicProjects()
        {
            return GetNamesOfOpenProjects(EProjectType.Schematic);
        }

        public string GetNamesOfOpenMacroProjects()
        {
            return GetNamesOfOpenProjects(EProjectType.Macro);
        }

        /// <summary>
        /// Returns false when no IProjectService is registered.
        /// </summary>
        public Boolean IsValidProject(String path)
        {
            Boolean result = false;

            IProjectService ps = InstanceRegistry.GetImplementationOrNull<IProjectService>();

            if (ps != null)
            {
                result = ps.IsValidProject(path);
            }

            return result;
        }

        public Boolean IsValidSchematicProject(String prjName)
        {
            var ps = InstanceRegistry.GetImplementationOrNull<IProjectService>();
            return ps?.IsValidSchematicProject(prjName) ?? false;
        }

        /// <summary>
        /// Refreshes the current project and returns its name; unlike the macro variant, this does
        /// not run on the main-thread dispatcher.
        /// </summary>
        public String GetSelectedProject()
        {
            XEcProjectManager.Instance.CheckCurrentProject();
            return XEcProjectManager.Instance.CurrentProject;
        }

        /// <summary>
        /// Returns ProjectData JSON for the current macro project, or an empty string when there is
        /// none.
        /// </summary>
        public String GetSelectedMacroProject()
        {
            String result = "";
            var manager = new ProjectManager();
            var pd = new ProjectData();

            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                using (var eTransaction = new EplApi.DataModel.LockingStep())
                {
                    XEcProjectManager.Instance.CheckCurrentProject();

                    var projectName = XEcProjectManager.Instance.CurrentMacroProject;

                    if (String.IsNullOrEmpty(projectName))
                    {
                        return;
                    }

                    var project = manager.GetProject(projectName);
                    pd.Path = project.ProjectLinkFilePath;
                    pd.Name = project.ProjectName;
                    // PROJ_GUID is cast directly to String and stored as the Id.
                    pd.Id = (String)project.Properties.PROJ_GUID;
                    result = JsonConvert.SerializeObject(pd);
                }
            });

            return result;
        }

        /// <summary>
        /// OpenProject and RestoreProjectIntoDirectoryFromArchive both run on the main thread and
        /// return false or an empty string when no IProjectService is registered.
        /// </summary>
        public bool OpenProject(String projectFullPath)
        {
            bool result = false;
            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                IProjectService ps = InstanceRegistry.GetImplementationOrNull<IProjectService>();
                if (ps != null)
                {
                    result = ps.OpenProject(projectFullPath);
                }
            });

            return result;
        }

        public String RestoreProjectIntoDirectoryFromArchive(String projectName, String projectDir, String archivePath)
        {
            String result = "";

            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                IProjectService ps = InstanceRegistry.GetImplementationOrNull<IProjectService>();
                if (ps != null)
                {
                    result = ps.RestoreProjectIntoDirectoryFromArchive(projectName, projectDir, archivePath);
                }
            });

            return result;
        }

        /// <summary>
        /// Exports every macro of the project by building an action command line addressed by
        /// database id. For example, id 7 and dir C:\t\m give /WholeProject:1 /DatabaseId:7
        /// /WindowMacroDirectory:"C:\t\m" /PageMacroDirectory:"C:\t\m". The quotes keep paths with
        /// spaces as one argument.
        /// </summary>
        private void ExportAllMacrosOfMacroProjectToTempDir(Project project, String macrosDir)
        {
            String cmd = "XMExportMacrosFromMacroProjectAction /WholeProject:1";

            cmd += " /DatabaseId:" + project.DatabaseIdentifier.ToString();

            // With an empty directory, neither target switch is added and the directory is not
            // created.
            if (!String.IsNullOrEmpty(macrosDir))
            {
                System.IO.Directory.CreateDirectory(macrosDir);
                cmd += " /WindowMacroDirectory:\"" + macrosDir + "\"";
                cmd += " /PageMacroDirectory:\"" + macrosDir + "\"";
            }

            EMainThreadDispatcher.ExecuteInMainThreadSync(callActionInMainThreadSync, cmd);
        }

        /// <summary>
        /// Creates the destination before checking the source, so a missing source still leaves an
        /// empty destination folder.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            var dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                return;
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string tempPath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so a file that already exists in the destination makes
                // CopyTo throw.
                file.CopyTo(tempPath, false);
            }

            if (copySubDirs)
            {
                DirectoryInfo[] subDirs = dir.GetDirectories();
                foreach (DirectoryInfo subDir in subDirs)
                {
                    string tempPath = Path.Combine(destDirName, subDir.Name);
                    DirectoryCopy(subDir.FullName, tempPath, true);
                }
            }
        }

        public String GetContentOfMacroProjectAsZip(String macroProjectJson)
        {
            return GetContentOfMacroProjectAsZip(macroProjectJson, ExportMode.ExportMacros);
        }

        public String GetHashedContentOfMacroProjectAsZip(String macroProjectJson)
        {
            return GetContentOfMacroProjectAsZip(macroProjectJson, ExportMode.ExportHashedMacros);
        }

        public String GetCogineerDataOfMacroProjectAsZip(String macroProjectJson)
        {
            return GetContentOfMacroProjectAsZip(macroProjectJson, ExportMode.ExportCogineerDataOnly);
        }

        /// <summary>
        /// Accepts either ProjectData JSON or a plain project path. Input starting with { is parsed
        /// and its Path used; when no Path is obtained this way, the argument itself is used. An
        /// empty result returns an empty string.
        /// </summary>
        private String GetContentOfMacroProjectAsZip(String macroProjectJson, ExportMode mode)
        {
            String result = "";
            String macroProjectPath = "";

            if (macroProjectJson.StartsWith("{"))
            {
                ProjectData pd = JsonConvert.DeserializeObject<ProjectData>(macroProjectJson);
                if (pd != null)
                {
                    macroProjectPath = pd.Path;
                }
            }

            if (String.IsNullOrEmpty(macroProjectPath))
            {
                macroProjectPath = macroProjectJson;
            }

            if (String.IsNullOrEmpty(macroProjectPath))
            {
                return result;
            }

            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                using (var eTransaction = new EplApi.DataModel.LockingStep())
                {
                    var project = (new ProjectManager()).GetProject(macroProjectPath);

                    // Layout is Temp/MacroProject-random/library, and the zip goes beside library
                    // as lib.zip.
                    var destinationDir =
                        System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                            "MacroProject-" + System.IO.Path.GetRandomFileName());
                    var tmpDir = System.IO.Path.Combine(destinationDir, "library");
                    var outMacroProjectDir = tmpDir;
                    System.IO.Directory.CreateDirectory(tmpDir);

                    // Macros are prepared before the EC folder is copied in, so both end up under
                    // library.
                    PrepareMacros(mode, tmpDir, project);

                    DirectoryCopy(System.IO.Path.Combine(project.ProjectDirectoryPath, "EC"),
                        outMacroProjectDir,
                        true);

                    var outMacroProjectPath = System.IO.Path.Combine(destinationDir, "lib.zip");

                    // CreateFromDirectory omits the base folder, so entries are relative to
                    // library, such as macros/x.ema. library is deleted right after zipping, even
                    // when the debug switch keeps the zip.
                    System.IO.Compression.ZipFile.CreateFromDirectory(tmpDir, outMacroProjectPath);
                    System.IO.Directory.Delete(tmpDir, true);
                    String data = Convert.ToBase64String(System.IO.File.ReadAllBytes(outMacroProjectPath));
                    var keepMacroProjectForDebugging =
                        System.Environment.GetEnvironmentVariable("EW3_ECCLOUD_KEEPZIPPEDMACROPROJECT");
                    var deleteMacroProject = true;
                    if (!string.IsNullOrEmpty(keepMacroProjectForDebugging) &&
                        keepMacroProjectForDebugging.Equals("TRUE"))
                    {
                        deleteMacroProject = false;
                    }

                    // Only the exact value TRUE keeps lib.zip and its folder for inspection.
                    if (deleteMacroProject)
                    {
                        System.IO.File.Delete(outMacroProjectPath);
                        System.IO.Directory.Delete(destinationDir, true);
                    }

                    result = data;
                }
            });
            return result;
        }

        /// <summary>
        /// Fills destinationDir/macros according to the mode; the remaining mode adds nothing, so
        /// the zip then holds only the EC data.
        /// </summary>
        private void PrepareMacros(ExportMode mode, string destinationDir, Project project)
        {
            var macrosDir = System.IO.Path.Combine(destinationDir, "macros");

            switch (mode)
            {
                case ExportMode.ExportMacros:
                    ExportAllMacrosOfMacroProjectToTempDir(project, macrosDir);
                    break;
                case ExportMode.ExportHashedMacros:
                {
                    // The export goes to TmpMacros beside library, outside the folder that is
                    // zipped, and TmpMacros is deleted afterwards.
                    var copyDir = System.IO.Path.GetDirectoryName(destinationDir);
                    if (copyDir != null)
                    {
                        var dirExportWithName = System.IO.Path.Combine(copyDir, "TmpMacros");
                        ExportAllMacrosOfMacroProjectToTempDir(project, dirExportWithName);

                        System.IO.Directory.CreateDirectory(macrosDir);
                        // Subfolders are flattened: each file becomes checksum plus extension
                        // directly in macros.
                        foreach (String filePath in Directory.GetFiles(dirExportWithName, "*.*",
                            SearchOption.AllDirectories))
                        {
                            var checkSum = DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(filePath);
                            var hashedFilePath = System.IO.Path.Combine(macrosDir,
                                checkSum + System.IO.Path.GetExtension(filePath));
                            // Files with the same checksum and extension are copied once; later
                            // duplicates are skipped instead of overwriting.
                            if (!File.Exists(hashedFilePath))
                            {
                                File.Copy(filePath, hashedFilePath);
                            }
                        }

                        System.IO.Directory.Delete(dirExportWithName, true);
                    }

                    break;
                }
                case ExportMode.ExportCogineerDataOnly:
                    break;
            }
        }

        /// <summary>
        /// Lists open projects of one type as a JSON array of names without extensions. Paths under
        /// $(MD_PROJECTS) are made relative to it, while other paths are kept in full.
        /// </summary>
        private static String GetNamesOfOpenProjects(EProjectType projectType)
        {
            var tgtFiles =
                InstanceRegistry.GetImplementationOrNull<IProjectService>().getOpenProjects(projectType);
            List<String> projectNames = new List<String>(tgtFiles.Count);

            foreach (String projectFile in tgtFiles)
            {
                const string mdprojects = @"$(MD_PROJECTS)";
                if (projectFile.StartsWith(mdprojects, StringComparison.OrdinalIgnoreCase))
                {
                    // The +1 also drops the separator after the placeholder. For example,
                    // $(MD_PROJECTS)\Demo.elk becomes Demo.elk and then Demo, while C:\p\X.elk
                    // becomes C:\p\X.
                    var relativeProjectPath = projectFile.Substring(mdprojects.Length + 1);
                    projectNames.Add(System.IO.Path.ChangeExtension(relativeProjectPath, null));
                }
                else
                {
                    projectNames.Add(System.IO.Path.ChangeExtension(projectFile, null));
                }
            }

            return JsonConvert.SerializeObject(projectNames);
        }
    }
}
