/*
 * Shows the files of a download manifest before import and collects the import choices. The
 * manifest comes from the constructor or, if none was given, from the "Manifest" entry of the
 * dialog context. init fills a three-column list of locator, type and local state, binds the
 * import-mode radio group and the field-mapping combo box to settings, and sets up the
 * background-download check box. Header clicks sort the list through its default collection view.
 * save reads the controls, stores the radio and combo settings and writes the mode, optional-data
 * flag, mapping scheme and download flag into the context parameter block. save uses objects
 * created in init, so init has to run first.
 */
namespace Quadato.QuariLio.EData
{
using System;
using Quadato.DorvaLix.DataModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;

using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Quadato.DorvaLix.Base;
using Quadato.SOA.Utils;

using LorroVo.Utils;
using Quadato.ObsaDex.WPF.Controls;
using Quadato.ObsaDex.WPF.Models;

public partial class WPFImportConfirmDialog : UserControl, IDialog
    {
        private Context m_Context;
        private IDialogStateManager m_dlgStateMgr;
        private Manifest m_manifest;
        /// <summary>
        /// Binds the "PartData" radio buttons to the import-mode setting; save stores the chosen
        /// button through it.
        /// </summary>
        private EplRadioGroup m_RadioGroupProxy;

        /// <summary>
        /// Header clicks cycle the sort for this header, and the last direction used stays here
        /// between clicks.
        /// </summary>
        private GridViewColumnHeader m_lastHeaderClicked = null;
        enum SortDir { eAsc, eDesc, eNone };
        private SortDir m_lastDirection = SortDir.eNone;

        private IDialogComponent m_IDialogComponent = null;

        private EnfTreeModelSchemeList m_schemeList;
        private EnfTreeModelSettingLookup m_schemeValue;
        //only wpf databound
        public WPFImportConfirmDialog()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// When a manifest is passed here, init does not read the context, so AllowAsyncDownload
        /// stays false and the background-download box is hidden.
        /// </summary>
        public WPFImportConfirmDialog(Manifest manifest)
        {
            InitializeComponent();
            m_manifest = manifest;
        }
        /// <summary>
        /// Set only from the context parameter "AllowAsyncDownload" being exactly "1"; it decides
        /// whether the background-download check box is shown.
        /// </summary>
        private bool AllowAsyncDownload { get; set; }
        public string Caption
        {
            get { return Quadato.QuariLio.EData.Properties.Resources.ImportConfigDialogTitle; }
        }

        public bool IsTabsheet
        {
            get { return false; }
        }

        public int UniqueBarID
        {
            get { return 201; }
        }

        public object Context
        {
            // Any object that is not a Context leaves m_Context null, and init and save then skip
            // all context parameters.
            set { m_Context = value as Context; }
        }

        public IDialogStateManager DialogStateManager
        {
            get { return m_dlgStateMgr; }
            set { m_dlgStateMgr = value; }
        }


        public IDialogComponent Component
        {
            get
            {
                return m_IDialogComponent;
            }
            set
            {
                m_IDialogComponent = value;
            }
        }

        /// <summary>
        /// Defaults returned by GetImportMode and GetOptionalMode until save runs; if no radio
        /// button is checked, save keeps the previous mode.
        /// </summary>
        Quadato.DorvaLix.HEServices.PartsService.ImportMode mImportMode = Quadato.DorvaLix.HEServices.PartsService.ImportMode.AddUpdate;
        bool mOptionalMode = true;

        /// <summary>
        /// The manifest comes either from the constructor or from the context parameter block,
        /// depending on how the dialog was opened.
        /// </summary>
        public void init()
        {
            // check if manifest is set from CTOR, else use argument passed as context (different use cases)
            if (m_manifest == null)
            {
                if (m_Context != null)
                {
                    ContextParameterBlock cpb = m_Context.GetContextParameter();
                    if (cpb != null)
                    {
                        // Manifest und zu onlinepruefende Dateien ermitteln
                        object manifest = null;
                        cpb.Get("Manifest", ref manifest);
                        m_manifest = manifest as Manifest;
                    }

                    string allowAsyncDownload = string.Empty;
                    m_Context.GetParameter("AllowAsyncDownload", ref allowAsyncDownload);
                    // Only the exact text "1" turns the background download on; any other value,
                    // or a missing parameter, leaves it off.
                    if (allowAsyncDownload == @"1")
                    {
                        this.AllowAsyncDownload = true;
                    }
                }
            }


            // Each row is a list of three strings, and the columns and sorting address its items
            // by index: 0 locator, 1 type text, 2 local file state.
            List<List<string>> itemSource = new List<List<string>>(); // string is of filename|cmponentname|packagetype
            List<string> files = new List<string>();
            if (m_manifest != null)
            {
                foreach (PackageItem item in m_manifest.getAllFiles())
                {
                    try
                    {
                        List<string> row = new List<string>();
                        row.Add(item.Locator);
                        row.Add(item.TypeText);
                        row.Add(item.LocalFileState);
                        itemSource.Add(row);
                    }
                    catch (System.Exception ex)
                    {
                        // A file whose properties throw is left out of the list, and the remaining
                        // files are still shown.
                        continue;
                    }
                }
            }


            GridView gridView = new GridView();
            for (int i = 0; i < 3; i++)
            {
                GridViewColumn gridcolumn = new GridViewColumn();
                if (i == 0)
                {
                    gridcolumn.Header = Quadato.QuariLio.EData.Properties.Resources.FileName;
                }
                if (i == 1)
                {
                    gridcolumn.Header = Quadato.QuariLio.EData.Properties.Resources.FileType;

                }
                if (i == 2)
                {
                    gridcolumn.Header = Quadato.QuariLio.EData.Properties.Resources.FileStatus;

                }
                // specify item template and bind it to the right index in the array
                FrameworkElementFactory gridListViewItemFactory = new FrameworkElementFactory(typeof(ListViewItem));
                DataTemplate itemDataTemplate = new DataTemplate();
                itemDataTemplate.VisualTree = gridListViewItemFactory;
                gridcolumn.CellTemplate = itemDataTemplate;

                // The "[i]" path binds to the row list's indexer, so column i shows row[i]; Sort
                // uses the same path text as its property name.
                Binding binding = new Binding("[" + i + "]");
                gridListViewItemFactory.SetBinding(ContentControl.ContentProperty, binding);

                gridView.Columns.Add(gridcolumn);
            }
            gridView.AllowsColumnReorder = false;

            lvList.View = gridView;
            lvList.ItemsSource = itemSource;

            // The group name has to match the GroupName of the radio buttons in the markup for the
            // setting model to find them.
            m_RadioGroupProxy = new EplRadioGroup(this, "PartData");
            m_RadioGroupProxy.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.ImportConfirm.PartsDataAddUpdate", 0, m_IDialogComponent));

            //radio group done

            // fieldmapping  dropdown 
            btnEditFieldMapping.Click += new RoutedEventHandler(this.ThreeDotsClicked);

            // The combo box lists the field-mapping schemes, and its selected value is kept in the
            // LastUsed setting, which resolves names through the same scheme list.
            m_schemeList = new EnfTreeModelSchemeList("USER.PartsManagementGui.FieldMapping", m_IDialogComponent);
            cbFieldMapping.SetListModel(m_schemeList);
            m_schemeValue = new EnfTreeModelSettingLookup("USER.PartsManagementGui.FieldMapping.LastUsed", 0, m_IDialogComponent);
            m_schemeValue.SetLookupModel(m_schemeList);
            cbFieldMapping.SetModel(m_schemeValue);

            // The check box gets a model of its own set to "False", so it starts unchecked each
            // time; save reads its state straight from the control.
            EnfTreeModelTransient dummyModel = new EnfTreeModelTransient(m_IDialogComponent);
            dummyModel.ReadOnly = false;
            dummyModel.Value = "False";
            chAsyncDownload.SetModel(dummyModel);

            // Hidden unless the context allowed background downloads, and save still writes its
            // unchecked state as "False".
            if (!this.AllowAsyncDownload)
            {
                chAsyncDownload.Visibility = Visibility.Collapsed;
            }
        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                SortDir direction;
                // A new header starts ascending, and repeated clicks on the same header go
                // ascending, descending, unsorted, then ascending again.
                if (headerClicked != m_lastHeaderClicked)
                {
                    direction = SortDir.eAsc;
                }
                else
                {
                    if (m_lastDirection == SortDir.eAsc)
                    {
                        direction = SortDir.eDesc;
                    }
                    else
                        if (m_lastDirection == SortDir.eDesc)
                        {
                            direction = SortDir.eNone;
                        }
                        else
                        {
                            direction = SortDir.eAsc;
                        }
                }

                // The column is found by matching the header text against the resource strings, so
                // a header text that matches none sorts column 0. For example, the type header
                // gives col 1 and the path "[1]".
                String header = headerClicked.Column.Header as string;
                int col = 0;
                if (header == Quadato.QuariLio.EData.Properties.Resources.FileName)
                {
                    col = 0;
                }
                if (header == Quadato.QuariLio.EData.Properties.Resources.FileType)
                {
                    col = 1;
                }
                if (header == Quadato.QuariLio.EData.Properties.Resources.FileStatus)
                {
                    col = 2;
                }
                if (header == Quadato.QuariLio.EData.Properties.Resources.Component)
                {
                    col = 3; // not used
                }

                // Builds the indexer path for the sort description, the same form as the cell
                // bindings in init.
                header = "[" + col.ToString() + "]";
                Sort(header, direction);

                if (direction == SortDir.eAsc)
                {
                    headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else if (direction == SortDir.eDesc)
                {
                    headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }
                else
                {
                    headerClicked.Column.HeaderTemplate = null;
                }

                // Remove arrow from previously sorted header  
                if (m_lastHeaderClicked != null && m_lastHeaderClicked != headerClicked)
                {
                    // Only one header shows an arrow, so the previous header's arrow is cleared
                    // when another column is sorted.
                    m_lastHeaderClicked.Column.HeaderTemplate = null;
                }


                m_lastHeaderClicked = headerClicked;
                m_lastDirection = direction;
            }
        }

        private  void   Sort(string sortBy, SortDir direction)
        {
            // Sorting works on the default view of the row list, so the rows themselves keep their
            // order and only the display changes.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lvList.ItemsSource);

            // Clearing first keeps the sort to one column; with no direction the view goes back to
            // the source order.
            dataView.SortDescriptions.Clear();

            if (direction == SortDir.eAsc || direction == SortDir.eDesc)
            {
                ListSortDirection dir = ListSortDirection.Ascending;
                if (direction == SortDir.eDesc)
                {
                    dir = ListSortDirection.Descending;
                }
                SortDescription sd = new SortDescription(sortBy, dir);
                dataView.SortDescriptions.Add(sd);
            }
            dataView.Refresh();
        }

        public bool isValid()
        {
            return true;
        }


        public void reload()
        {
        }

        public void save()
        {
            // The three radio buttons correspond to AddUpdate, UpdateOnly and AddOnly; the first
            // checked one in this order wins.
            if (rbExistingAdd.IsChecked == true)
            {
                mImportMode = Quadato.DorvaLix.HEServices.PartsService.ImportMode.AddUpdate;
            }
            else if (rbExisting.IsChecked == true)
            {
                mImportMode = Quadato.DorvaLix.HEServices.PartsService.ImportMode.UpdateOnly;
            }
            else if (rbAdd.IsChecked == true)
            {
                mImportMode = Quadato.DorvaLix.HEServices.PartsService.ImportMode.AddOnly;
            }

            // The optional-data flag is not a control on this dialog; it is read from its user
            // setting, with true when the setting gives nothing.
            mOptionalMode= SettingsAdapter.GetBoolSetting(SettingsPaths.SETTING_DOWNLOAD_OPTIONAL_DATA, true);    

            // Stores the radio choice and the selected mapping scheme back into their settings;
            // this needs the models created in init.
            m_RadioGroupProxy.SaveDlg();
            cbFieldMapping.SaveDlg();

            if (m_Context != null)
            {
                ContextParameterBlock cpb = m_Context.GetContextParameter();
                if (cpb != null)
                {
                    // The context receives the mode as its integer enum value and the flags as
                    // "True" or "False" text.
                    int iimpMode = Convert.ToInt32(mImportMode);
                    cpb.Set("ImportMode", iimpMode);
                    string sOptMode = mOptionalMode.ToString();
                    cpb.Set("OptionalMode", sOptMode);
                    string value = m_schemeValue.GetOriginalValue(); 
                    cpb.Set("FieldMappingScheme", value);

                    // IsChecked is a nullable bool, so its text is "True", "False" or an empty
                    // string when the state is undetermined.
                    cpb.Set("AsyncDownload", chAsyncDownload.IsChecked.ToString());
                }
            }
        }

        // used by other classes to access specific values of this class
        public Quadato.DorvaLix.HEServices.PartsService.ImportMode GetImportMode()
        {
            // Reflects the last save; before save runs it returns AddUpdate.
            return mImportMode;
        }
        public bool GetOptionalMode()
        {
            // Reflects the setting read in the last save; before save runs it returns true.
            return mOptionalMode;
        }
    }
}
