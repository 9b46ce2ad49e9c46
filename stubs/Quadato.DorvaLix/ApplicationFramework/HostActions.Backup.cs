// Host stand-in (not the real platform): the project backup and restore actions the management add-in (006) runs, and
// the list of external documents a backup used. A project backup is a zip archive of the project file and its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.DorvaLix.ApplicationFramework
{
    /// <summary>TYPE=PROJECT: archives PROJECTNAME (the project file) into DESTINATIONPATH\ARCHIVENAME.</summary>
    class Backup : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            string projectFile = Get(ctx, "PROJECTNAME");
            string projectFolder = Path.ChangeExtension(projectFile, "edb");
            if (Get(ctx, "TYPE") != "PROJECT" || !File.Exists(projectFile))
            {
                SysMessagesCollection.Add(new BaseException("Project could not be backed up: " + projectFile, MessageLevel.Error));
                return false;
            }
            string archive = Path.Combine(Get(ctx, "DESTINATIONPATH"), Get(ctx, "ARCHIVENAME"));
            string staging = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(staging);
            File.Copy(projectFile, Path.Combine(staging, Path.GetFileName(projectFile)));
            if (Directory.Exists(projectFolder))
                foreach (string file in Directory.GetFiles(projectFolder, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(staging, Path.GetFileName(projectFolder), file.Substring(projectFolder.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            if (File.Exists(archive))
                File.Delete(archive);
            ZipFile.CreateFromDirectory(staging, archive);
            Directory.Delete(staging, true);
            Quadato.BackupRestore.XBackupRestoreWrapper.BackupDone(Path.Combine(projectFolder, "Documents"));
            return true;
        }
    }

    /// <summary>Restores the project archive RESTORE into $(MD_PROJECTS); Open=1 opens it. Success=OK or the error.</summary>
    class RstRestoreDialogShow : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            try
            {
                string folder = PathMap.SubstitutePath("$(MD_PROJECTS)");
                string projectFile = Quadato.DorvaLix.HEServices.Backup.Archives.Extract(Get(ctx, "RESTORE"), folder)
                    .FirstOrDefault(f => Path.GetExtension(f) == ".elk" && Path.GetDirectoryName(f) == folder.TrimEnd('/', '\\'));
                if (projectFile == null)
                    throw new InvalidDataException("No project in " + Get(ctx, "RESTORE"));
                if (Get(ctx, "Open") == "1")
                    new ProjectManager().OpenProject(projectFile);
                ctx.AddParameter("Success", "OK");
                return true;
            }
            catch (Exception e)
            {
                ctx.AddParameter("Success", e.Message);
                return false;
            }
        }
    }
}

namespace Quadato.BackupRestore
{
    /// <summary>Collects the external documents a project backup used, when asked to before the backup.</summary>
    public static partial class XBackupRestoreWrapper
    {
        private static bool s_collect;
        private static List<string> s_used = new List<string>();

        public static void CollectUsedExternalDocumentsInNextBackup()
        {
            s_collect = true;
        }

        public static List<string> GetUsedExternalDocumentsInLastBackupAndReset()
        {
            List<string> used = s_used;
            s_used = new List<string>();
            return used;
        }

        internal static void BackupDone(string strDocumentFolder)
        {
            if (s_collect && Directory.Exists(strDocumentFolder))
                s_used = new List<string>(Directory.GetFiles(strDocumentFolder, "*", SearchOption.AllDirectories));
            s_collect = false;
        }
    }
}
