/*
 * Offers COM-callable settings operations that each return Result JSON: opening the
 * protected-fields mapping dialog, reading the current scheme's display name, and reporting the
 * parts database state. Dialog work runs through the main-thread dispatcher, and exceptions become
 * error entries.
 */
using Quadato.DorvaLix.ApplicationFramework; //ActionCallingContext
using Quadato.DorvaLix.Base; // ISOCode
using Quadato.DorvaLix.Base.Internal; // EplanMainThreadDispatcher
using Quadato.DorvaLix.MasterData; // MDPartsManagement
using Quadato.ObsaDex.WPF; // DialogManager
using System;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.EDPCloud
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class SettingsHandler
    {
        public string ExtendedLogging { get; set; } = "false";
        public string OpenProtectedFieldsSchemeSettings()
        {
            Result result = new Result();

            try
            {
                var mainThread = EplanMainThreadDispatcher.GetMainThreadDispatcher();
                // The scheme name is read after the dispatcher call returns, and that JSON is
                // returned instead of this method's own Result, which is used only for errors.
                mainThread?.Invoke(() =>
                {
                    DialogManager dialogManager = new DialogManager();
                    ActionCallingContext acc = new ActionCallingContext();
                    acc.AddParameter("DialogName", "XPamImportFieldMappingDialog");
                    acc.AddParameter("EDP", "1");
                    dialogManager.DoModal(acc);
                });

                return GetCurrentProtectedFieldsScheme();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message);
                return result.PrepareData();
            }
        }     
        public string GetCurrentProtectedFieldsScheme()
        {
            Result result = new Result();

            try
            {
                string windowName = Helper.GetProtectedFieldsScheme();
                // Example: scheme name Standard gives the key
                // USER.PartsManagementGui.FieldMapping.Standard.Name; the stored text is picked
                // for the current GUI language and sent as string data.
                MultiLangString multiLangString = new Settings().GetMultiLangStringSetting($"USER.PartsManagementGui.FieldMapping.{windowName}.Name", 0);
                ISOCode guiLanguage = new Languages().GuiLanguage;

                result.AddOperationResult(multiLangString.GetStringToDisplay(guiLanguage.GetNumber()));
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message);
                return result.PrepareData();
            }
        }
        public string GetPartsDatabaseState()
        {
            Result result = new Result();

            try
            {
                MDPartsManagement mDPartsManagement = new MDPartsManagement();
                // The state enum is sent by name as string data.
                string partsDatabaseState = mDPartsManagement.PartsDatabaseState.ToString();
                result.AddOperationResult(partsDatabaseState);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message);
                return result.PrepareData();
            }
        }
    }
}
