/*
 * Provides an EPLAN action that finds configurable boxed devices in the current selection,
 * searching into groups. It builds one entry for each matching article reference, plus one
 * box-level entry for each box that has its own configurator setting. With more than one entry the
 * user picks one in SelectBoxWPF; with exactly one, that entry is used directly. The configurator
 * dialog then runs for the chosen entry. After a completed import, the new part number is added to
 * the project and written into the article reference, or added to the box as a new reference.
 * ConfigurableDevice carries the box, reference, configurator name and custom1 pattern between
 * these steps.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Controls;

using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.DataModel;

using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.HEServices;
using Quadato.ObsaDex.WPF;

namespace Quadato.QuariLio.EdpAdapter
{
    /// <summary>
    /// Holds one selectable configuration target. mref is null for a box-level entry, and Execute
    /// then adds a new article reference to mbox instead of overwriting an existing one.
    /// </summary>
    public class ConfigurableDevice
    {
        public string boxName;
        public String mconfigurator;
        public String mcustom1;
        public BoxedDevice mbox;
        public ArticleReference mref;

        public ConfigurableDevice()
        {
        }
        public ConfigurableDevice(BoxedDevice box,
                                    ArticleReference ar,
                                    String configurator,
                                    String custom1)
        {
            mbox = box;
            mref = ar;
            mconfigurator = configurator;
            mcustom1 = custom1;

            // The box must not be null here; the parameterless constructor leaves every field
            // null, including boxName.
            boxName = (string)mbox.Properties.FUNC_FULLDEVICETAG;
        }
        public override string ToString()
        {
            return boxName;
        }
    }

    [EnableCondition("XGedFunctionSelectedCondition")]
    public partial class StartEDPConfiguratorOnSelectionAction : IEplAction, IEplActionEnable
    {
        /// <summary>
        /// Returns true at the first reference whose raw free-data value 75 contains
        /// "ehconfigurator" (case-sensitive); references with an empty value are skipped.
        /// </summary>
        private Boolean hasBoxConfigurableParts(BoxedDevice box)
        {
            Boolean hasConfigurableParts = false;

            foreach (ArticleReference ar in box.ArticleReferences)
            {
                string configuratorName = null;
                if (!ar.Properties.ARTICLE_FREE_DATA_VALUE[75].IsEmpty)
                {
                    configuratorName = (string)ar.Properties.ARTICLE_FREE_DATA_VALUE[75];
                }

                if (configuratorName != null && configuratorName.Contains("ehconfigurator"))
                {
                    hasConfigurableParts = true;
                    break;
                }
            }
            return hasConfigurableParts;
        }

        /// <summary>
        /// Turns a wildcard pattern into an anchored regex: '?' matches one character, brackets
        /// become a group and commas become alternatives. For example, "AB?[1,2]" becomes
        /// "^AB.(1|2)$", which matches "ABX1" but not "ABX12". All other regex characters pass
        /// through unchanged.
        /// </summary>
        private String convertEHRegex(String ehRegex)
        {
            String regex = ehRegex;
            regex = regex.Replace('?', '.');
            regex = regex.Replace('[', '(');
            regex = regex.Replace(']', ')');
            regex = regex.Replace(',', '|');
            regex = "^" + regex + "$";
            return regex;
        }

        /// <summary>
        /// Only custom1 is tested, as a pattern against the order number, which counts as "" when
        /// empty. A null reference or a null pattern gives false, and a pattern that forms an
        /// invalid regex makes the Regex constructor throw ArgumentException.
        /// </summary>
        private Boolean isPartConfigurable(ArticleReference partRef,
                    String partConfiguratorName,
                    String partCustom1)
        {

            Boolean isConfigurable = false;

            if ((partRef != null) && (partCustom1 != null))
            {
                Regex custom1Regex = new Regex(convertEHRegex(partCustom1));
                String custom1 = "";
                if (!partRef.Properties.ARTICLE_ORDERNR.IsEmpty)
                {
                    custom1 = (string)partRef.Properties.ARTICLE_ORDERNR;
                }
                if (custom1Regex.IsMatch(custom1))
                {
                    isConfigurable = true;
                }
            }
            return isConfigurable;
        }

        /// <summary>
        /// A non-empty FUNCTION_EDP_ADAPTER makes the whole box configurable; otherwise the box
        /// counts only if one of its articles names a configurator.
        /// </summary>
        private Boolean isBoxConfigurable(BoxedDevice box)
        {
            Boolean isConfigurable = false;

            string configuratorName = null;
            if (!box.Properties.FUNCTION_EDP_ADAPTER.IsEmpty)
            {
                configuratorName = (string)box.Properties.FUNCTION_EDP_ADAPTER;
            }

            if (configuratorName != null && configuratorName.Length > 0)
            {
                isConfigurable = true;
            }
            else
            {
                isConfigurable = hasBoxConfigurableParts(box);
            }
            return isConfigurable;
        }

        /// <summary>
        /// Walks into groups recursively and adds only configurable boxed devices; other object
        /// types are ignored, and the result is always true.
        /// </summary>
        private Boolean findBoxes(ArrayList blackBoxes, StorableObject obj)
        {

            BoxedDevice obj2 = obj as BoxedDevice;
            Group obj3 = obj as Group;
            if (obj2 != null)
            {
                if (isBoxConfigurable(obj2))
                {
                    blackBoxes.Add(obj2);
                }
            }
            else if (obj3 != null)
            {
                foreach (StorableObject subObj in obj3.SubPlacements)
                {
                    findBoxes(blackBoxes, subObj);
                }
            }
            return true;
        }

        /// <summary>
        /// Stops at the first boxed device found, configurable or not, so it only tells whether
        /// configuring is worth offering.
        /// </summary>
        private Boolean findOneBox(StorableObject obj)
        {
            BoxedDevice obj2 = obj as BoxedDevice;
            Group obj3 = obj as Group;
            if (obj2 != null)
            {
                return (true);
            }
            else if (obj3 != null)
            {
                foreach (StorableObject subObj in obj3.SubPlacements)
                {
                    if (findOneBox(subObj)) return (true);
                }
            }

            return false;
        }

        /// <summary>
        /// Linear search comparing PartNr exactly (case-sensitive). It returns the first match, or
        /// null when there is none or when enumerating the project throws.
        /// </summary>
        public Article Find_ArticleObject(string sArt, Project oProject)
        {
            try
            {
                Article Result = null;

                foreach (Article oItem in oProject.Articles)
                {
                    if (oItem.PartNr == sArt)
                    {
                        Result = oItem;
                        break;
                    }
                }
                return Result;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Parses a multi-language string and returns the first non-empty text, in the order of its
        /// language list. It returns "" for null input or when every language is empty, so callers
        /// must also check for zero length.
        /// </summary>
        private string getFirstZeroLengthStringFromP8(string p8string)
        {
            string p8resultstring = "";
            if (p8string != null)
            {
                MultiLangString mls = new MultiLangString();
                mls.SetAsString(p8string);

                LanguageList langList = new LanguageList();
                mls.GetLanguageList(ref langList);

                foreach (ISOCode.Language language in langList)
                {
                    string str = mls.GetString(language);
                    if (str != null && str.Length > 0)
                    {
                        p8resultstring = str;
                        break;
                    }
                }
            }
            return p8resultstring;
        }

        //The Execute-method contains the actual code of the action. This code is automatically called by EPLAN.
        public Boolean Execute(ActionCallingContext ctx)
        {
            // Filled by getDataPortalConnection and passed on to the configurator dialog as its
            // portal URL.
            string dataportalUrl = "";

            // When getDataPortalConnection reports false, the action ends before reading the
            // selection; returning true still reports the action as handled.
            if (!getDataPortalConnection(ref dataportalUrl))
            {
                return true;
            }

            StorableObject[] Objs;
            SelectionSet set = new SelectionSet();
            // Locking project and selection by default lets later writes to references and boxes
            // proceed; Enabled uses false for both so that merely checking does not lock anything.
            set.LockProjectByDefault = true;
            set.LockSelectionByDefault = true;
            Objs = set.Selection;        //read the list of currently selected objects
            ArrayList blackBoxes = new ArrayList();
            ConfigurableDevice configdev = null;
            int configurationCount = 0;
            SelectBoxWPF sbWPF = new SelectBoxWPF();
            // Maps each list entry's text to its ConfigurableDevice, so the string the user picks
            // in sbWPF leads back to the target.
            Hashtable articleLocations = new Hashtable();

            //Collect the configurable boxes among the selected objects
            foreach (StorableObject o in Objs)
            {
                findBoxes(blackBoxes, o);
            }

            /* enumerate all found boxes and their configurable articles */
            foreach (BoxedDevice currentBox in blackBoxes)
            {
                string boxName = (string)currentBox.Properties.FUNC_FULLDEVICETAG;
                string configuratorName = null;
                string configuratorCustom1 = null;
                // 1-based position of a reference within its box. It is counted for every
                // reference, configurable or not, so the third reference shows as "/ 3".
                int articleAdress = 0;

                if (!currentBox.Properties.FUNCTION_EDP_ADAPTER.IsEmpty)
                {
                    configuratorName = getFirstZeroLengthStringFromP8((string)currentBox.Properties.FUNCTION_EDP_ADAPTER);
                }

                if (!currentBox.Properties.FUNCTION_EDP_ADAPTER_ADDITIONAL.IsEmpty)
                {
                    configuratorCustom1 = getFirstZeroLengthStringFromP8((string)currentBox.Properties.FUNCTION_EDP_ADAPTER_ADDITIONAL);
                }

                foreach (ArticleReference partRef in currentBox.ArticleReferences)
                {
                    // Reset on every pass to the box's values so that part-specific settings from
                    // one reference do not carry over to the next.
                    String configurator = configuratorName;
                    String custom1 = configuratorCustom1;
                    articleAdress++;

                    // Box-level configurator settings take priority; the article's free-data
                    // values 75 and 74 are consulted only when the box names no configurator.
                    if ((configurator == null) || (configurator.Length == 0))
                    {
                        string part_confi_name = null;
                        string part_confi_custom1 = null;
                        if (!partRef.Properties.ARTICLE_FREE_DATA_VALUE[75].IsEmpty)
                        {
                            part_confi_name = getFirstZeroLengthStringFromP8((string)partRef.Properties.ARTICLE_FREE_DATA_VALUE[75]);
                        }
                        if (!partRef.Properties.ARTICLE_FREE_DATA_VALUE[74].IsEmpty)
                        {
                            part_confi_custom1 = getFirstZeroLengthStringFromP8((string)partRef.Properties.ARTICLE_FREE_DATA_VALUE[74]);
                        }

                        // Part settings are used only when the name contains "ehconfigurator". A
                        // missing value 74 leaves custom1 null, which isPartConfigurable rejects.
                        if (part_confi_name != null && part_confi_name.Contains("ehconfigurator"))
                        {
                            //part configuration has already been configured

                            configurator = part_confi_name;
                            custom1 = part_confi_custom1;
                        }
                    }

                    if (isPartConfigurable(partRef, configurator, custom1))
                    {
                        // For example, the second reference "ABC123" of box "-K1" becomes "-K1 /
                        // ABC123 / 2"; the position keeps two references with equal part numbers
                        // distinct.
                        string boxEntry = boxName + " / " + partRef.PartNr + " / " + articleAdress;
                        if (articleLocations.Contains(boxEntry))
                        {
                            continue;
                        }
                        ConfigurableDevice condev = new ConfigurableDevice(currentBox, partRef,
                                                                            configurator, custom1);

                        // Hashtable.Add throws ArgumentException on a repeated key, so an entry text
                        // already collected (the same device reached twice) is skipped above.
                        articleLocations.Add(boxEntry, condev);

                        // The first entry found is kept so that a single result can go straight to
                        // the configurator without the selection dialog.
                        if (configdev == null)
                        {
                            configdev = condev;
                        }
                        configurationCount++;

                        sbWPF.addBox(boxEntry);
                    }
                }

                // A box with its own configurator also gets an entry keyed by its plain device
                // tag, with a null reference and without manufacturer or order number.
                if ((configuratorName != null) && (configuratorName.Length > 0) && !articleLocations.Contains(boxName))
                {
                    ConfigurableDevice condev = new ConfigurableDevice(currentBox, null,
                                   configuratorName, configuratorCustom1);

                    articleLocations.Add(boxName, condev);
                    if (configdev == null)
                    {
                        configdev = condev;
                    }
                    configurationCount++;

                    sbWPF.addBox(boxName);
                }
            }

            // With exactly one entry, configdev is already set; with none, configdev stays null
            // and nothing opens.
            if (configurationCount > 1)
            {
                // The factory registers sbWPF under this name, and StartDialogModal opens it by
                // the same name; a result of 1 is taken as confirmation.
                DialogFactory factory = new DialogFactory("SelectBoxWpf", sbWPF);
                DialogManager manager = new DialogManager();

                int resSB = manager.StartDialogModal("SelectBoxWpf");
                // Cleared first, so cancelling, making no choice or picking an unknown text leads
                // to no configurator at all.
                configdev = null;
                if (resSB == 1)
                {
                    string selectedBox = sbWPF.getSelectedBox();
                    if (selectedBox != null && selectedBox.Length > 0)
                    {
                        if (articleLocations.Contains(selectedBox))
                        {
                            configdev = (ConfigurableDevice)articleLocations[selectedBox];
                        }
                    }
                }
            }

            if (configdev != null)
            {
                BoxedDevice currentBox = configdev.mbox;
                string manufacturer = null;
                string ordernumber = null;
                string configuratorName = configdev.mconfigurator;
                string configuratorCustom1 = configdev.mcustom1;

                // Only article entries supply manufacturer and order number; for box entries both
                // stay null and are left out of the configurator URL.
                if (configdev.mref != null)
                {
                    if (!configdev.mref.Properties.ARTICLE_MANUFACTURER.IsEmpty)
                    {
                        manufacturer = (string)configdev.mref.Properties.ARTICLE_MANUFACTURER;
                    }

                    if (!configdev.mref.Properties.ARTICLE_ORDERNR.IsEmpty)
                    {
                        ordernumber = (string)configdev.mref.Properties.ARTICLE_ORDERNR;
                    }
                }

                EdpConfiguratorDialogWPF edpConfigDialogWPF = new EdpConfiguratorDialogWPF(configuratorName, configuratorCustom1, manufacturer, ordernumber, dataportalUrl);
                DialogFactory factory = new DialogFactory("EdpConfiguratorDialogWPF", edpConfigDialogWPF);
                DialogManager manager = new DialogManager();

                // Blocks until the dialog closes; the dialog closes itself with OK after a
                // successful import.
                int res = manager.StartDialogModal("EdpConfiguratorDialogWPF");

                if (res == 1)
                {
                    // Completed is checked as well as the result, because closing with OK alone
                    // does not prove that a part was imported.
                    if (edpConfigDialogWPF.Completed == true)
                    {
                        /* add article oo EPLAN if not already present */
                        addPartToProject(currentBox.Project, edpConfigDialogWPF.PartNumber);

                        // Once the part exists in the project, an article entry has its
                        // reference's part number replaced, while a box entry gets a new reference
                        // appended.
                        ArticleReference partRef = configdev.mref;
                        if (partRef != null)
                        {
                            partRef.PartNr = edpConfigDialogWPF.PartNumber;

                            try
                            {
                                // The reference and its parent are locked before StoreToObject
                                // writes the changed part number back to the device.
                                partRef.SmartLock();
                                partRef.ParentObject.SmartLock();
                                partRef.StoreToObject();
                            }
                            catch (LockingException le)
                            {
                                le.FixMessage();
                            }
                            catch (Exception e)
                            {
                                new BaseException(e.Message, MessageLevel.LL_FATALERROR).FixMessage();
                            }
                        }
                        else if (currentBox != null)
                        {
                            try
                            {
                                // The box must be locked before AddArticleReference can add the
                                // imported part number as a new reference.
                                currentBox.SmartLock();

                                currentBox.AddArticleReference(edpConfigDialogWPF.PartNumber);

                            }
                            catch (LockingException le)
                            {
                                le.FixMessage();
                            }
                            catch (Exception e)
                            {
                                new BaseException(e.Message, MessageLevel.LL_FATALERROR).FixMessage();
                            }
                        }
                    }
                }
            }

            // Always reports success, even when nothing was configured or the user cancelled.
            return true;
        }

        public Boolean OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "StartEDPConfiguratorOnSelectionAction";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        /// <summary>
        /// Enables the action as soon as a selected object is, or contains, any boxed device,
        /// without checking whether it can be configured.
        /// </summary>
        public Boolean Enabled(string strActionName, ActionCallingContext actionContext)
        {
            SelectionSet selectionSet = new SelectionSet();

            selectionSet.LockProjectByDefault = false;
            selectionSet.LockSelectionByDefault = false;

            // The counter caps the scan: after eleven selected objects without a boxed device the
            // action stays disabled, even if later objects would match.
            int i = 10;
            StorableObject obj = selectionSet.GetSelectedObject(true);
            while (obj != null)
            {
                if (findOneBox(obj))
                {
                    return true;
                }
                obj = selectionSet.GetSelectedObject(false);
                i--;
                if (i < 0)
                {
                    return false;
                }
            }

            return false;
        }
    }
}
