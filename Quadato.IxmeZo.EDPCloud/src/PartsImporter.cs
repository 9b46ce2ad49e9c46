/*
 * Exposes COM-callable entry points that take JSON packages, deserialize and validate them, import
 * part files into the parts database, and place devices or macros through named actions. Each
 * public method builds a Result and returns its PrepareData JSON, so an exception becomes an error
 * entry instead of propagating. Database and action work runs inside lambdas handed to the
 * main-thread dispatcher, and those lambdas fill the Result the caller later serializes.
 * ImportParts stores the imported part file names in _cachedPartNr. PinDeviceToCursor uses that
 * value and then clears it, so a pin that follows an import places what was just imported.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.Base.Internal;
using static Quadato.DorvaLix.DataModel.MasterData.WindowMacro.Enums;
using Quadato.DorvaLix.MasterData;
using Quadato.IxmeZo.EDPCloud.Converters;
using Quadato.IxmeZo.EDPCloud.Factories;
using Quadato.IxmeZo.EDPCloud.Model;
using LorroVo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.EDPCloud
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public partial class PartsImporter
    {
        /// <summary>
        /// Static, so handlers are shared by every instance, yet it is raised with the importing
        /// instance as sender.
        /// </summary>
        public static event System.EventHandler ImportFinished;
        protected void OnImportFinished(EventArgs e)
        {
            ImportFinished?.Invoke(this, e);
        }
        /// <summary>
        /// Holds the delimiter-joined .part.xml file names from the most recent import; both
        /// ImportParts overloads reset it to empty first, and PinDeviceToCursor reads and then
        /// clears it.
        /// </summary>
        private string _cachedPartNr;
        public string ImportParts(string partsToImportJson)
        {
            Result result = new Result();
            _cachedPartNr = string.Empty;

            try
            {
                // The two converters let Json.NET build concrete objects for the interface-typed
                // package and its items; a JSON null yields a null package, whose Validate call
                // then throws and is reported as an error.
                var partsToImport = JsonConvert.DeserializeObject<IImportPackage>(partsToImportJson,
                    new PackageConverter(), new ItemConverter());

                result.AddOperationResult(partsToImport.Validate());
                // On validation errors nothing is imported and ImportFinished is not raised.
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }
                result.AddOperationResult(ImportParts(partsToImport));
                // Raised once the import call returns, whether or not it added errors; an
                // exception anywhere above skips it.
                OnImportFinished(EventArgs.Empty);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message);
                return result.PrepareData();
            }
        }
        private Result ImportParts(IImportPackage partsToImport)
        {
            var result = new Result();
            _cachedPartNr = string.Empty;
            // If no dispatcher is returned, the lambda never runs and a Result with no errors goes
            // back.
            var mainThread = EplanMainThreadDispatcher.GetMainThreadDispatcher();
            mainThread?.Invoke(() =>
            {
                // One temporary folder path per item, derived from the package hash and the item.
                var partsPathList = partsToImport.Items.Select(i => FilesHelper.GetTmpPartUnitFolderPath(partsToImport.Hash, i)).ToList();
                var converter = Helper.GetEDPConverterName();
                var importMode = Helper.GetEPLANImportMode();
                ImportToSystem(result, partsPathList, converter, importMode);
                // Example: files ...\A.part.xml and ...\B.part.xml found under the folders become
                // A.part.xml and B.part.xml after splitting on backslashes, and these are then
                // joined with the default delimiter; other files are dropped by
                // GetPartXmlNamesAsString.
                _cachedPartNr = GetPartXmlNamesAsString(Defaults.DefaultStringDelimiter, FilesHelper.GetXmlPartsInDirRecursively(partsPathList).Select(s => s.Split('\\').Last()).ToList());
            });
            return result;
        }
        private static void ImportToSystem(Result result, List<string> partsPathList, string converter, MDPartsManagement.ImportMode importMode)
        {
            // The bookmark ID is read before the schema update and the import, then passed with
            // the error level to the message collection built afterwards, so new steps belong
            // between these two points.
            int bookmarkId = new BaseException().GetBookmarkID();
            var mdpManagement = new MDPartsManagement();

            ArrayList partsPathListAsArrayList = new ArrayList(partsPathList);
            // The import is called only after the selected database reports its schema as current.
            if (!mdpManagement.SelectedPartsDatabase.IsSchemeUpToDate)
            {
                mdpManagement.SelectedPartsDatabase.UpdateScheme();
            }
            // The path list goes in as an ArrayList because that is the type this import call
            // takes; the protected fields scheme from settings is passed last.
            mdpManagement.ImportParts(partsPathListAsArrayList, converter, importMode, false, MDPartsManagement.ImportIdentifier.File_Path, Helper.GetProtectedFieldsScheme());
            SysMessagesCollection messages = new SysMessagesCollection(bookmarkId, MessageLevel.Error);

            // Each collected message becomes an error entry, wrapped in the general-failure text
            // by Result.AddOperationResult.
            if (messages.Count > 0)
                result.AddOperationResult(messages);
        }

        public string InsertDevice(string partsToImportJson)
        {
            var result = new Result();
            MDPartsDatabase database = null;
            try
            {
                var partToImport = JsonConvert.DeserializeObject<IInsertDevicePackage>(partsToImportJson,
                        new PackageConverter(),
                        new ItemConverter());

                result.AddOperationResult(partToImport.Validate());
                if (result.IsNotValid)
                    return result.PrepareData();

                // Import errors stop the insertion before the database is opened.
                result.AddOperationResult(ImportParts(partToImport));
                if (result.IsNotValid)
                    return result.PrepareData();  

                // The part must be findable after the import; a PartNumber the database cannot
                // find ends here with the no-part error.
                database = new MDPartsManagement().OpenDatabase();

                if (database.GetPart(partToImport.PartNumber) == null)
                {
                    result.AddErrorMessage(string.Format(Resources.IDS_ERR_NO_PART_IN_DATABASE, partToImport.PartNumber));
                    return result.PrepareData();
                }
                // Closed before the action runs, so the database is not held open while the device
                // is placed; the finally block closes it again on every path, including the early
                // returns.
                database?.Close();
                CallInsertDeviceAction(partToImport, result);

                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message);
                return result.PrepareData();
            }
            finally
            {
                database?.Close();
            }
        }

        public string PinDeviceToCursor(string partToPinJson)
        {
            var result = new Result();
            try
            {
                var partToImport = JsonConvert.DeserializeObject<IInsertDevicePackage>(partToPinJson,
                    new PackageConverter(),
                    new ItemConverter());

                // The cached value from the last import replaces the package's part number and may
                // hold several file names joined by the delimiter.
                if (!string.IsNullOrEmpty(_cachedPartNr))
                    partToImport.PartNumber = _cachedPartNr;

                CallInsertDeviceAction(partToImport, result);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message);
                return result.PrepareData();
            }
            finally
            {
                // Cleared even on failure, so the cache serves a single pin, and later pins use
                // the package's own part number.
                _cachedPartNr = string.Empty;
            }
        }
        private void CallInsertDeviceAction(IInsertDevicePackage partToImport, Result result)
        {
            var acc = new ActionCallingContext();
            acc.AddParameter("PartNr", partToImport.PartNumber);
            acc.AddParameter("PartVariant", "1");
            acc.AddParameter("Variant", "0");
            acc.AddParameter("callFromAPI", "1");
            var mainThread = EplanMainThreadDispatcher.GetMainThreadDispatcher();
            // The caller's Result is filled inside the lambda; ProjectId is added and the action
            // runs only when the project check leaves no errors.
            mainThread?.Invoke(() =>
            {
                result.AddOperationResult(CheckProjectForInsertFunctionalities(out string pprojectId));
                if (!result.IsNotValid)
                {
                    acc.AddParameter("ProjectId", pprojectId);
                    result.AddOperationResult(RunAction("XDLInsertDeviceAction", acc));
                }
            });
        }

        public string InsertMacro(string macroJson)
        {
            var result = new Result();
            try
            {
                var macroToImport = JsonConvert.DeserializeObject<IImportPackage>(macroJson,
                    new PackageConverter(),
                    new ItemConverter());

                // The generic package is turned into a macro package, and that package's Validate
                // decides whether anything is inserted.
                var macroPackage = MacroPackageFactory.CreateMacroPackage(macroToImport);

                result.AddOperationResult(macroPackage.Validate());
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                var item = macroPackage.Items.First();

                // Path of the macro file in the temporary folder, built from the package hash and
                // the first item's locator.
                var filePath = FilesHelper.GetTmpFolderPath(macroPackage.Hash, item.Locator);

                var actionProxy = new ActionProxy();
                var macroRepresentationType = actionProxy.MacroRepresentationType();

                // An empty type from the action proxy falls back to the package's
                // RepresentationType; any non-empty value from the proxy wins.
                if (macroRepresentationType.Equals(string.Empty))
                    macroRepresentationType = macroPackage.RepresentationType;

                var acc = new ActionCallingContext();
                acc.AddParameter("name", "XMIaInsertMacro");
                acc.AddParameter("filename", filePath);
                acc.AddParameter("variant", macroPackage.Variant);
                acc.AddParameter("MacroFuncType", macroRepresentationType);

                var mainThread = EplanMainThreadDispatcher.GetMainThreadDispatcher();
                mainThread?.Invoke(() =>
                {
                    // result is replaced by the project check's Result, not merged into it; it
                    // held no errors at this point, because invalid packages returned above. The
                    // check receives the deserialized package's hash and first locator.
                    result = CheckProjectForInsertMacroFunctionalities(
                        macroToImport.Hash,
                        macroToImport.Items.First().Locator,
                        macroRepresentationType);

                    if (!result.IsNotValid)
                    {
                        // Runs the interaction action with the context built above, which carries
                        // the file path, variant and representation type.
                        result.AddOperationResult(RunAction("XGedStartInteractionAction", acc));
                    }
                });
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message);
                return result.PrepareData();
            }
        }
        private static Result RunAction(string actionName, ActionCallingContext actionCallingContext)
        {
            var result = new Result();

            // Returns a Result without errors only when the action exists and Execute returns
            // true; when merged into a caller, that Result passes on its default Finished string.
            var action = new ActionManager().FindAction(actionName);
            if (action == null)
            {
                return result.AddErrorMessage(string.Format(Resources.IDS_ERR_ACTION_NOT_FOUND, actionName));
            }
            if (!action.Execute(actionCallingContext))
            {
                return result.AddErrorMessage(Resources.IDS_ERR_ACTION_FALSE);
            }
            return result;
        }

        /// <summary>
        /// Keeps names ending in .part.xml, compared case-sensitively, so A.PART.XML is left out;
        /// an empty list gives an empty string.
        /// </summary>
        private string GetPartXmlNamesAsString(string delimiter, ICollection<string> fileNames)
        {
            return string.Join(delimiter, fileNames.Where(item => item.EndsWith(".part.xml")));
        }
    }
}
