/*
 * Offers project backup, project restore, generic action execution and removal of downloaded files
 * through a COM-visible class. Backup and restore build an ActionCallingContext with named string
 * parameters and run a named action through CommandLineInterpreter. The outcome is then read from
 * the return value, from messages gathered after a bookmark, or from an output parameter.
 * ExecuteGenericAction runs any executable action and passes back its Result parameter as text.
 * File removal catches deletion failures and reports them as an error message instead.
 */
namespace Quadato.IxmeZo.EManage.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using EplApi.ApplicationFramework;
    using EplApi.Base;
    using Interfaces;
    using Models;

    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class PlatformService : IPlatformService
    {
        /// <summary>
        /// The destination folder is created first if it is absent. Each BackupSettings option is
        /// added as a parameter only when it is enabled, so a disabled option simply leaves its
        /// parameter out.
        /// </summary>
        public bool BackupProject(string projectFullPath, string destinationPath, string archiveFileName)
        {
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            var commandLineInterpreter = new CommandLineInterpreter();
            var actionCallingContext = new ActionCallingContext();
            // The bookmark is taken before the backup runs. If the backup fails, it is used to
            // collect the Error-level messages for this call.
            int bookmarkId = new BaseException().GetBookmarkID();

            actionCallingContext.AddParameter("TYPE", "PROJECT");
            actionCallingContext.AddParameter("DESTINATIONPATH", destinationPath);
            actionCallingContext.AddParameter("BACKUPMEDIA", "DISK");
            actionCallingContext.AddParameter("BACKUPMETHOD", "EMANAGE");
            actionCallingContext.AddParameter("ARCHIVENAME", archiveFileName);
            actionCallingContext.AddParameter("PROJECTNAME", projectFullPath);

            if (BackupSettings.IncludeExtDocs)
            {
                actionCallingContext.AddParameter("INCLEXTDOCS", "1");
            }

            if (BackupSettings.IncludeImages)
            {
                actionCallingContext.AddParameter("INCLIMAGES", "1");
            }

            if (BackupSettings.CopyRefData)
            {
                actionCallingContext.AddParameter("COPYREFDATA", "1");
            }
            // if any option is disabled, call function to collect used ext docs and media pool files
            if (!BackupSettings.IncludeExtDocs || !BackupSettings.IncludeImages || !BackupSettings.CopyRefData)
            {
                Quadato.BackupRestore.XBackupRestoreWrapper.CollectUsedExternalDocumentsInNextBackup();
            }

            bool success = commandLineInterpreter.Execute("backup", actionCallingContext);

            if (!success)
            {
                var messages = new SysMessagesCollection(bookmarkId, MessageLevel.Error);
                // Only the first collected message is examined. If it is a BaseException it is
                // thrown; otherwise the method falls through and returns false.
                if (messages.Count > 0)
                {
                    SysMessagesEnumerator smEnum = messages.GetSysMsgEnumerator();
                    smEnum.MoveNext();
                    if (smEnum.Current is BaseException)
                    {
                        throw (BaseException)smEnum.Current;
                    }
                }
            }

            return success;
        }

        // Methode um Projekt im QUADATO-Projektmanager mit gewünschtem Projektsstand zu öffnen
        public bool RestoreProject(string folder, string backupPath)
        {
            // A path that is empty, or that parses as a well-formed absolute URI, is rejected
            // before any restore action runs.
            if (string.IsNullOrEmpty(backupPath) || Uri.IsWellFormedUriString(backupPath, UriKind.Absolute))
            {
                throw new ArgumentException("No valid project-path specified.", "backupPath");
            }

            var commandLineInterpreter = new CommandLineInterpreter();
            var actionCallingContext = new ActionCallingContext();

            actionCallingContext.AddParameter("RESTORE", backupPath);
            actionCallingContext.AddParameter("Open", "1");
            if (!commandLineInterpreter.Execute("RstRestoreDialogShow", actionCallingContext))
            {
                return false;
            }

            // check for errors
            string szResult = "OK";
            // The result starts as OK, so the method returns true unless GetParameter replaces it
            // with anything other than exactly OK.
            actionCallingContext.GetParameter("Success", ref szResult);

            if (szResult.CompareTo("OK") == 0)
            {
                // das Projekt wurde erfolgreich geöffnet
                return true;
            }

            return false;
        }

        public void RemoveDownloadedFiles(List<string> downloadPaths)
        {
            // Each path is handled on its own. Because RemoveDownloadedFile catches deletion
            // errors, one failing file does not stop the rest.
            foreach (string downloadPath in downloadPaths)
            {
                RemoveDownloadedFile(downloadPath);
            }
        }

        public bool ExecuteGenericAction(string action, ActionCallingContext callingContext, ref string resultJson)
        {
            if (string.IsNullOrEmpty(action) || callingContext == null)
            {
                return false;
            }

            var commandLineInterpreter = new CommandLineInterpreter();

            // An action that is not executable is traced and reported as false, and nothing is
            // run.
            if (!commandLineInterpreter.IsExecutable(action))
            {
                var trace = new EplTrace();
                trace.Trace("Generic action not executable: " + action);
                return false;
            }

            try
            {
                bool isSuccessfull = commandLineInterpreter.Execute(action, callingContext);
                string result = string.Empty;
                callingContext.GetParameter("Result", ref result);
                // resultJson is overwritten only when the action sets a non-empty Result.
                // Otherwise the caller's previous value stays.
                if (!string.IsNullOrEmpty(result))
                {
                    resultJson = result;
                }

                return isSuccessfull;
            }
            catch (BaseException baseException)
            {
                // Only a BaseException is caught: its message is fixed and the method returns
                // false below. Exceptions of any other type propagate to the caller.
                baseException.FixMessage();
            }

            return false;
        }

        // remove downloaded files for masterData or backups
        private void RemoveDownloadedFile(string downloadPath)
        {
            // Null or empty paths are skipped without touching the file system.
            if (string.IsNullOrEmpty(downloadPath))
            {
                return;
            }

            try
            {
                File.Delete(downloadPath);
            }
            catch (Exception)
            {
                var message = new BaseException(Properties.Resources.IDS_REMOVE_FILE_ERROR, MessageLevel.Error);
                message.FixMessage();
            }
        }
    }
}
