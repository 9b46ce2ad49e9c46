/*
 * Manages a throwaway database file. Its path comes from a fresh temp file with .tmp replaced by
 * .mdb. CreateTempDatabase copies a shared template from the temp folder, first creating that
 * template through the XPameCreateDatabase action if it is missing. Dispose removes the copy and
 * the reserved temp file but keeps the template for reuse.
 */
using Quadato.DorvaLix.ApplicationFramework;
using System;
using System.IO;
using Action = Quadato.DorvaLix.ApplicationFramework.Action;

namespace Quadato.IxmeZo.CPMSWebView
{
    class CPMSTempPartsDatabase : IDisposable
    {
        readonly string databasePath;
        readonly string templateDatabasePath;
        readonly string tempFilePath;

        public CPMSTempPartsDatabase()
        {
            // GetTempFileName creates an empty file to reserve the name, which is why Dispose
            // deletes tempFilePath as well.
            this.tempFilePath = Path.GetTempFileName();
            this.databasePath = tempFilePath.Replace(".tmp", ".mdb");
            this.templateDatabasePath = Path.GetTempPath() + "VENDOR-CPMS-TEMPLATE.mdb";
        }

        public string DatabasePath { get { return databasePath; } }

        public string TemplateDatabasePath { get { return templateDatabasePath; } }

        public string CreateTempDatabase()
        {
            if (!File.Exists(TemplateDatabasePath))
                CreateTemplateDatabase();

            // Overwrite is enabled, so repeated calls reset the copy back to the template.
            File.Copy(TemplateDatabasePath, DatabasePath, true);

            return DatabasePath;
        }

        public void CreateTemplateDatabase()
        {
            ActionCallingContext acc = new ActionCallingContext();
            acc.AddParameter("FullName", TemplateDatabasePath);
            Action action = new ActionManager().FindAction("XPameCreateDatabase");
            if (action != null)
            {
                action.Execute(acc);
                // A failure that the action reports through the context is rethrown to the caller.
                var ex = acc.GetException();
                if (ex != null)
                    throw ex;
            }
        }

        public void Dispose()
        {
            if (File.Exists(DatabasePath))
            {
                File.Delete(DatabasePath);
            }
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }
        }
    }
}
