/*
 * Fetches a part package from the parts backend and embeds it into the project being edited. It
 * then either hands the part's data back to a calling action (SelectPart) or places it in the open
 * graphical editor (InsertPart). Both entry points download to a temp file and unpack the 7z
 * archive. They follow manifest.xml to the part XML, read the attributes listed by
 * GetParameterForInsertion, and import the archive only when no article with that part number
 * exists yet. The values lists are positional: index 0 is the part number, 1 the variant and 2 the
 * part type, matching the order of the mapping array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.IxmeZo.CPMSWebView.Properties;
using Quadato.ObsaDex.Tools;
using Quadato.ObsaDex.WPF.DB;
using Quadato.IdentityClient;
using LorroVo.Utils;
using Newtonsoft.Json;
using Action = Quadato.DorvaLix.ApplicationFramework.Action;
using Project = Quadato.DorvaLix.DataModel.Project;

namespace Quadato.IxmeZo.CPMSWebView
{
    /// <summary>
    /// One row of the mapping between an attribute in the part XML and the parameter names used for
    /// insertion and embedding. A non-empty pathInXML is an XPath relative to the part element that
    /// selects the node holding the attribute.
    /// </summary>
    class ParametersForInsertion
    {
        public string pathInXML;
        public string attrNameInXml;
        public string paramInInsertionContext;
        public string paramInEmbeddingContext;
    }

    partial class CPMSPartService
    {
        public void SelectPart(string guid, string accessToken, string backendUrl, Context callingContext)
        {
            Progress? progress = null;
            string tempFileWithPart = string.Empty;
            EplTrace eplTrace = new EplTrace();
            eplTrace.Trace(Assembly.GetExecutingAssembly(), "Started with Guid:'" + guid + "' BackendUrl:'" + backendUrl + "'");

            try
            {
                var actionProxy = new W3.Utils.ActionProxy();
                Project? oProject = actionProxy.getCurrentlyEditedProject();
                if (oProject == null)
                {
                    new BaseException("selectPart failed: 'No current project found.'", MessageLevel.Error).FixMessage();
                    return;
                }
                progress = new Progress("SimpleProgress");
                progress.ShowImmediately();
                progress.SetTitle("Select Part");
                progress.BeginPart(40, "Download");
                // An empty result means nothing was fetched; the import and select steps are then
                // skipped.
                tempFileWithPart = GetPartFromCPMS(guid, accessToken, backendUrl);
                progress.EndPart();
                progress.BeginPart(40, "Import");
                if (tempFileWithPart != string.Empty)
                {
                    // A failed import returns here, and the finally block still disposes the
                    // progress and deletes the temp file.
                    if (!ImportPart(tempFileWithPart, oProject, out List<string> vals)) return;
                    progress.EndPart();
                    progress.BeginPart(20, "Select");
                    ExecuteSelect(callingContext, oProject, vals);
                    progress.EndPart();
                }
            }
            catch (Exception ex)
            {
                new BaseException($"selectPart failed: '{ex.Message}'", MessageLevel.Error).FixMessage();
            }
            finally
            {
                // progress is still null when the method returned before creating it, hence the
                // null-conditional call.
                progress?.Dispose();
                if (File.Exists(tempFileWithPart))
                    File.Delete(tempFileWithPart);
            }
        }

        /// <summary>
        /// Writes the found article's data into the calling context, keyed by property id,
        /// separator and row index. With separator "_", id 22001 and idx 1, the key is "22001_1".
        /// Indexed properties add a separator and the index, so id 100 at index 3 gives "100_1_3".
        /// Empty values are skipped. Only values[0] is used, and variant goes to FindArticle as its
        /// unique-id argument.
        /// </summary>
        void ExecuteSelect(Context callingContext, Project oProject, List<string> values)
        {
            var partnr = values.Count != 0 ? values.ElementAt(0) : string.Empty;
            var variant = string.Empty;
            var art = FindArticle(partnr, variant, oProject);
            string separator = "";
            callingContext.GetParameter("Separator", ref separator);

            if (callingContext != null && art != null)
            {
                // Exactly one row is written, so count is 1 and every key uses idx 1.
                callingContext.AddParameter("count", "1");
                var idx = 1;

                //PartNr
                int id = 22001;
                string key = id.ToString() + separator + idx;
                callingContext.AddParameter(key, partnr);

                //PartVariant
                id = 22002;
                key = id.ToString() + separator + idx;
                callingContext.AddParameter(key, "1"); //hardcoded to be static

                foreach (PropertyValue pv in art.Properties.ExistingValues)
                {
                    if (!pv.Definition.IsIndexed)
                    {
                        if (!pv.IsEmpty)
                        {
                            id = pv.Id.AsInt;
                            key = id.ToString() + separator + idx;
                            callingContext.AddParameter(key, pv.ToString());
                        }
                    }
                    else
                    {
                        // Each non-empty index of an indexed property becomes its own parameter.
                        foreach (var i in pv.Indexes)
                        {
                            if (!pv[i].IsEmpty)
                            {
                                key = pv.Id.AsInt.ToString() + separator + idx + separator + i;
                                callingContext.AddParameter(key, pv[i].ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same download and embed path as SelectPart, without a progress display. When
        /// insertToPage is true, the part is then placed through ExecuteInsert.
        /// </summary>
        public void InsertPart(string guid, string accessToken, string backendUrl, bool insertToPage = true)
        {
            string tempFileWithPart = string.Empty;
            try
            {
                EplTrace eplTrace = new EplTrace();
                eplTrace.Trace(Assembly.GetExecutingAssembly(), "Started with Guid:'" + guid + "' BackendUrl:'" + backendUrl + "'");

                var actionProxy = new W3.Utils.ActionProxy();
                Project? oProject = actionProxy.getCurrentlyEditedProject();
                if (oProject == null)
                {
                    new BaseException("insertPart failed: 'No current project found.'", MessageLevel.Error).FixMessage();
                    return;
                }

                tempFileWithPart = GetPartFromCPMS(guid, accessToken, backendUrl);
                // Short-circuit: ImportPart runs only for a non-empty file name, and a failed
                // import ends the method before insertion.
                if (tempFileWithPart == string.Empty || !ImportPart(tempFileWithPart, oProject, out List<string> vals)) return;
                if (insertToPage)
                {
                    ExecuteInsert(vals, GetParameterForInsertion(), oProject);
                }
            }
            catch (Exception e)
            {
                new BaseException("insertPart failed: '" + e.Message + "'", MessageLevel.Error).FixMessage();
            }
            finally
            {
                if (File.Exists(tempFileWithPart))
                    File.Delete(tempFileWithPart);
            }
        }

        /// <summary>
        /// Returns the locator attribute of the first items/item under the package whose type and
        /// name match, or null when no item matches.
        /// </summary>
        private static string? GetLocatorAttribute(XmlNode package, string type, string name)
        {
            var xpath = "descendant::items/item[@type='" + type + "'][@name='" + name + "']";
            var attr = package.SelectSingleNode(xpath);
            var result = attr?.Attributes["locator"].Value;
            return result;
        }

        /// <summary>
        /// Unpacks the archive into a temp folder named after the temp file, then reads
        /// manifest.xml there. It returns the part attributes in GetParameterForInsertion order.
        /// The folder is deleted in finally, even when unpacking or parsing throws, so an exception
        /// reaches the caller with no extracted files left behind.
        /// </summary>
        private void GetNeededValuesFromEdz(string tmpFile, out List<string> values)
        {
            var ed_path = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(tmpFile));
            Directory.CreateDirectory(ed_path);
            try
            {

            ArchiverPack.unpackFiles7z(tmpFile, ed_path);

            var partsName = "";

            var doc = new XmlDocument();
            doc.Load(Path.Combine(ed_path, "manifest.xml"));
            //packageType=part
            var nodeList = doc.SelectNodes("//manifest/packages/package[@type='part']");
            if (nodeList != null)
            {
                foreach (XmlNode package in nodeList)
                {
                    // The loop breaks after the first part package, so any later part packages are
                    // ignored.
                    partsName = GetLocatorAttribute(package, "partxml", "part");
                    break;
                }

                // The locator comes from inside the archive, so the combined path is checked to
                // lie within the partxml folder before it is read. A locator such as "..\x.xml"
                // resolves outside that folder and yields an empty list.
                var partsFolder = Path.Combine(ed_path, "items\\partxml");
                var inputFile = Path.Combine(partsFolder, partsName);

                //I need def values coming from xml
                values = IsInsideFolder(inputFile, partsFolder)
                    ? GetNeededValuesForInsertion(inputFile, GetParameterForInsertion())
                    : new List<string>();
            }
            else
            {
                values = new List<string>();
            }

            }
            finally
            {
                //delete extracted files
                Directory.Delete(ed_path, true);
            }
        }

        /// <summary>
        /// Compares full paths case-insensitively after forcing a trailing separator onto the
        /// folder. This way a sibling such as C:\a\partxml2\f is not taken to be inside
        /// C:\a\partxml.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var fullPath = Path.GetFullPath(path);
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the part attributes from the archive, then imports the archive into the project
        /// database. The import is skipped when an article with the same part number, compared
        /// case-insensitively, is already there. Returns false only when ImportData fails.
        /// </summary>
        private bool ImportPart(string tmpFile, Project oProject, out List<string> values)
        {
            values = null;
            if (tmpFile != null)
            {
                GetNeededValuesFromEdz(tmpFile, out values);
                var embedded_part_nr = values.Count != 0 ? values.ElementAt(0) : string.Empty;

                EplTrace trace = new EplTrace();
                // An empty part number counts as not existing, so such a package is always
                // imported.
                if (!PartExistsInDB(oProject, embedded_part_nr))
                {
                    trace.Trace(Assembly.GetExecutingAssembly(), "Embedding part into project '" + embedded_part_nr);
                    if (!ImportData(tmpFile, oProject))
                        return false;
                }
                else
                {
                    trace.Trace(Assembly.GetExecutingAssembly(), "Part is already in project '" + embedded_part_nr);
                }
            }

            return true;
        }

        /// <summary>
        /// Scans all articles. An article whose CPMS guid property matches sUniqeId is returned at
        /// once. Otherwise the last article whose PartNr equals sArt (case-sensitive) is returned,
        /// or null. An exception is reported and also gives null.
        /// </summary>
        public Article? FindArticle(string sArt, string sUniqeId, Project oProject)
        {
            try
            {
                Article? article = null;
                foreach (Article guidart in oProject.Articles)
                {
                    if ((guidart.PartNr == sArt))
                    {
                        article = guidart;
                    }

                    var cpmsGuid = guidart.Properties.ARTICLE_CPMS_GUID;
                    if (!cpmsGuid.IsEmpty && (cpmsGuid == sUniqeId))
                        return guidart;
                }

                return article;
            }
            catch (Exception e)
            {
                new BaseException(string.Format("findArticle '{0}' failed: '{1}'", sArt, e.Message), MessageLevel.Error).FixMessage();
                return null;
            }
        }

        /// <summary>
        /// Adds one entry per mapping row, in order, using an empty string where the node or
        /// attribute is missing, so indices stay aligned with the mapping. If the part element is
        /// missing, the list is empty. If loading throws, the list holds what was read so far and
        /// the error is reported.
        /// </summary>
        private List<string> GetNeededValuesForInsertion(string xmlFileToReadFrom, ParametersForInsertion[] attributesToRead)
        {
            var result = new List<string>();
            try
            {
                var document = new XmlDocument();
                document.Load(xmlFileToReadFrom);

                XmlNode? rootNode = document.SelectSingleNode("//partsmanagement/part");

                if (rootNode?.Attributes != null)
                {
                    foreach (var p in attributesToRead)
                    {
                        XmlNode? node = rootNode;
                        //get inner node if exists
                        if (!string.IsNullOrEmpty(p.pathInXML))
                        {
                            // The path is relative to the part element; for example, "variant"
                            // selects its child variant element.
                            node = rootNode.SelectSingleNode(p.pathInXML);
                        }

                        if (node?.Attributes != null)
                        {
                            string records = string.Empty;
                            XmlNode? nameAttr = node.Attributes.GetNamedItem(p.attrNameInXml);
                            if (nameAttr != null)
                                records = nameAttr.Value;
                            result.Add(records);
                        }
                        else
                            result.Add(string.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                new BaseException("GetNeededValuesForInsertion failed: '" + e.Message + "'", MessageLevel.Error).FixMessage();
            }

            return result;
        }

        /// <summary>
        /// Runs the XPartsManagementImport action with the project's database id. An exception
        /// stored in the context is rethrown so that it is reported and turns into false. If the
        /// action is not found, nothing is imported and the result is true.
        /// </summary>
        private bool ImportData(string tmpXmlFile, Project p)
        {
            try
            {
                ActionCallingContext accImport = new ActionCallingContext();
                accImport.AddParameter("SourceFile", tmpXmlFile);
                accImport.AddParameter("Format", "IXPartsImportExportEdz");
                accImport.AddParameter("Modus", "2");
                accImport.AddParameter("DatabaseId", p.DatabaseIdentifier.ToString());
                Action actionImport = new ActionManager().FindAction("XPartsManagementImport");
                if (actionImport != null)
                {
                    actionImport.Execute(accImport);
                    BaseException? ex = accImport.GetException();
                    if (ex != null)
                        throw ex;
                }
            }
            catch (Exception e)
            {
                new BaseException("importData failed: '" + e.Message + "'", MessageLevel.Error).FixMessage();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Places a device through XDLInsertDeviceAction, using fixed parameters plus those mapped
        /// from the XML values. Returns false without inserting when IsGedOpened is false or the
        /// action is not found.
        /// </summary>
        private bool ExecuteInsert(IEnumerable<string> xmlValues, ParametersForInsertion[] xmlToContextParametersMapping, Project p)
        {
            if (!IsGedOpened()) return false;

            var actionInsert = new ActionManager().FindAction("XDLInsertDeviceAction");
            if (actionInsert != null)
            {
                var accInsert = new ActionCallingContext();
                accInsert.AddParameter("PartVariant", "1");
                accInsert.AddParameter("variant", "0");
                accInsert.AddParameter("MacroFuncType", "0");
                accInsert.AddParameter("ProjectId", p.DatabaseIdentifier.ToString());

                FillInsertContext(xmlValues, xmlToContextParametersMapping, accInsert);

                actionInsert.Execute(accInsert);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies values to parameters by position: value i goes to the insertion name of mapping
        /// row i. Rows with an empty name, such as the part type row, are skipped. With values
        /// ["A1","2","X"], this adds PartNr=A1 and PartVariant=2.
        /// </summary>
        private static void FillInsertContext(IEnumerable<string> xmlValues, ParametersForInsertion[] xmlToContextParametersMapping, ActionCallingContext acc)
        {
            var values = xmlValues as string[] ?? xmlValues.ToArray();
            for (var i = 0; i < values.Count(); i++)
            {
                var contextName = xmlToContextParametersMapping[i].paramInInsertionContext;
                if (!string.IsNullOrEmpty(contextName))
                    acc.AddParameter(contextName, values.ElementAt(i));
            }
        }

        /// <summary>
        /// The editor counts as open when the dialog manager returns an ActiveGED selection set.
        /// </summary>
        private bool IsGedOpened()
        {
            var manager = new DialogManagerDB();
            return manager.GetSelectionSet("ActiveGED") != null;
        }

        /// <summary>
        /// Both sides are lowered before comparing, and a null or empty part number counts as
        /// absent.
        /// </summary>
        private bool PartExistsInDB(Project p, string partnr)
        {
            if (string.IsNullOrEmpty(partnr)) return false;
            return (p.Articles.FirstOrDefault(part => part.PartNr.ToLower().Equals(partnr.ToLower())) != null);
        }

        /// <summary>
        /// The order of these rows fixes the meaning of each index in the values lists. Index 0
        /// must stay the part number, because ImportPart and ExecuteSelect read it there.
        /// </summary>
        static ParametersForInsertion[] GetParameterForInsertion() =>
            new[]
            {
                new ParametersForInsertion {pathInXML = string.Empty, attrNameInXml = "P_ARTICLE_PARTNR", paramInInsertionContext = "PartNr", paramInEmbeddingContext = "Partnr"},
                new ParametersForInsertion {pathInXML = "variant", attrNameInXml = "P_ARTICLE_VARIANT", paramInInsertionContext = "PartVariant", paramInEmbeddingContext = "Variant"},
                new ParametersForInsertion{pathInXML = string.Empty, attrNameInXml = "P_ARTICLE_PARTTYPE", paramInInsertionContext = string.Empty, paramInEmbeddingContext = "PartType"},
            };
    }
}
