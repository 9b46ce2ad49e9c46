/*
 * Lets a user edit per-module trace switches and a break-on-assert flag kept in the current user's
 * registry, under a Trace key and an Assert key. The constructor builds a two-column grid view in
 * code: a checkbox bound to CBValue and a name bound to ModuleName. It fills the grid from the
 * nested collection, which reads every value of the Trace key, and sets the assert checkbox from
 * the Assert key. Add turns picked DLL files into module names, delete drops the selected row, and
 * header clicks sort the shared collection view. Button_Click rewrites both keys from the list and
 * closes; Button_Click_1 closes without writing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Collections.ObjectModel;



namespace TraceAssertConfig
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// The one list behind lvList; add, delete and save all act on this instance, so replacing
        /// it would detach the grid from what gets saved.
        /// </summary>
        myTraces _myTraces;
        /// <summary>
        /// Together with _lastDirection, this lets a second click on the same header flip the order
        /// and lets the arrow on the previously sorted header be cleared.
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked = null;
        ListSortDirection _lastDirection = ListSortDirection.Ascending;

        public Window1()
        {
            this.InitializeComponent();

            //bding Checkbox
            GridView gridView = new GridView();
            RegistryKey rk;
            // The first column has no header text and shows one checkbox per row, built through a
            // FrameworkElementFactory template because the view is made in code rather than XAML.
            GridViewColumn gc = new GridViewColumn();
            gc.Header = "";
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
            DataTemplate dataTemplate = new DataTemplate();
            dataTemplate.VisualTree = factory;
            gc.CellTemplate = dataTemplate;

            // IsChecked binds two-way by default, so user clicks are written back into CBValue,
            // which is what save reads.
            Binding binding = new Binding("CBValue");
            factory.SetBinding(CheckBox.IsCheckedProperty, binding);

            gridView.Columns.Add(gc);

            GridViewColumn gcName = new GridViewColumn();
            // This binding's path is what the header-click handler uses as the sort property, so
            // renaming it changes sorting too.
            gcName.DisplayMemberBinding = new Binding("ModuleName");
            gcName.Header = Properties.Resources.Modules;
            gridView.Columns.Add(gcName);

            lvList.View = gridView;

            // The collection loads itself from the registry in its constructor, so rows exist
            // before the grid is bound.
            _myTraces = new myTraces();
            lvList.ItemsSource = _myTraces;

            //check ob BreakOnAssert set is
            rk = Registry.CurrentUser;
            if (rk != null)
            {
                var rk1 = @"SOFTWARE\QUADATO\QUADATO W3\Assert";
                var quadatoKey = rk.OpenSubKey(rk1);

                if (quadatoKey != null)
                {
                    // Starts as true: a missing BreakOnAssert value makes GetValue return null and
                    // ToString throw, which is swallowed, and unparseable text also leaves true,
                    // so both show as checked. The checkbox is only touched when the key exists.
                    bool boolValue = true;

                    try
                    {
                        string theValue = quadatoKey.GetValue("BreakOnAssert").ToString();
                        int bintValue = 0;

                        // bool.TryParse ignores case and accepts the "True"/"False" text that save
                        // writes; otherwise an integer is tried where only 1 means true, e.g. "1"
                        // gives true, "0" or "2" give false, and "yes" stays true.
                        bool todayIsValue = true;
                        if (bool.TryParse(theValue, out todayIsValue))
                            boolValue = todayIsValue;

                        else if (Int32.TryParse(theValue, out bintValue))
                            boolValue = (bintValue == 1) ? true : false;
                    }
                    catch (Exception)
                    {
                        // Nichts machen
                    }

                    AssertBox.IsChecked = boolValue;
                }

            }
        }

        /// <summary>
        /// One grid row: a module name and its trace switch.
        /// </summary>
        public class TraceInfo
        {
            private string _moduleName;
            private bool _checkValue;

            public string ModuleName 
            { 
                get {  return _moduleName; } 
                set { _moduleName = value; } 
            }

            /// <summary>
            /// Returns the same localized text for every row; assignments are discarded, so a
            /// binding that writes to it has no effect.
            /// </summary>
            public string DeleteName
            {
                get { return Properties.Resources.DeleteElement; }
                set { }
            }

            public bool CBValue 
            { 
                get { return _checkValue;  } 
                set { _checkValue = value;  } 
            }

            public TraceInfo(string moduleName, bool checkValue)
            {
                _moduleName = moduleName;
                _checkValue = checkValue;
            }
        }

        /// <summary>
        /// Each value name of the Trace key becomes a module and its data the switch, parsed the
        /// same way as the assert flag; a missing key leaves the list empty.
        /// </summary>
        public class myTraces : ObservableCollection<TraceInfo>
        {
            public myTraces()
            {
                RegistryKey rk = Registry.CurrentUser;
                if (rk != null)
                {
                   var rk1 = @"SOFTWARE\QUADATO\QUADATO W3\Trace";
                   var quadatoKey = rk.OpenSubKey(rk1);

                   if (quadatoKey != null)
                   {
                       string[] subKeyValues = quadatoKey.GetValueNames();

                       for (int i = 0; i < subKeyValues.Length; i++)
                       {
                            // Same default as the assert flag: data that cannot be read or parsed
                            // shows the module as checked.
                            bool boolValue = true;

                            try
                            {
                                string theValue = quadatoKey.GetValue(subKeyValues[i]).ToString();
                                int bintValue = 0;

                                bool todayIsValue = true;
                                if (bool.TryParse(theValue, out todayIsValue))
                                   boolValue = todayIsValue;

                                else if (Int32.TryParse(theValue, out bintValue))                              
                                    boolValue = (bintValue == 1) ? true : false;                              
                            }
                            catch (Exception)
                            {
                                // Nichts machen
                            }

                           // One row per registry value, so the list starts with exactly as many
                           // rows as the key has values.
                           this.Add(new TraceInfo(subKeyValues[i], boolValue));
                        }
                   }
                }
            }
        }

        #region events
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            // The Padding role marks the filler header right of the last column; clicks on it are
            // ignored.
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                // Fall 1: Clicken die Column 1 es. => Sortiere aufsteigend
                // Fall 2: Clickt den selbten Header 2x => absteigend sortieren
                // Fall 3: Wechsel den geklickten Header nach Fall 1.
                ListSortDirection direction;
                // A different header always starts ascending whatever the previous direction was;
                // only a repeated click on the same header toggles.
                if (headerClicked != _lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }

                // The checkbox column has no DisplayMemberBinding, so it falls back to sorting by
                // CBValue; the name column sorts by ModuleName.
                Binding columnBinding = headerClicked.Column.DisplayMemberBinding as Binding;
                string header = (columnBinding != null && columnBinding.Path != null)
                    ? columnBinding.Path.Path
                    : "CBValue";
                Sort(header, direction);


                // Aufsteigende Sortierung
                if (direction == ListSortDirection.Ascending)
                {
                    // The `as` cast yields null if the resource is not a DataTemplate, which
                    // leaves the header with its default look.
                    headerClicked.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    headerClicked.Column.HeaderTemplate =
                        Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }

                // wenn 2 Verschiedene Header gew. sind, dann setzen wir das Template, der zuletzt geklickten, zurück
                if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                {
                    // Only the previous header's arrow is removed; the clicked header's arrow was
                    // just set above.
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }

                // Stored after sorting so the next click is compared against this one.
                _lastHeaderClicked = headerClicked;
                _lastDirection = direction;
            }
        }

        /// <summary>
        /// Sorts the default view over ItemsSource, the same view the ListView shows; clearing
        /// first means only the last clicked column orders the rows, and Refresh applies it.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lvList.ItemsSource);

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private void Test(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            if (btn != null)
            {
                var row = btn.Parent;
            }
        }

        private void delete_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when nothing is selected, and the cast passes null through to
            // the check below.
            TraceInfo ti = (TraceInfo)lvList.SelectedItem;

            if (ti != null)
            {
                // Only the in-memory list changes; the registry value disappears when save
                // rewrites the key.
                _myTraces.Remove(ti);
            }
        }

        private void add_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect lets one dialog add several modules, each becoming its own row.
            OpenFileDialog fd = new OpenFileDialog();
            fd.DefaultExt = ".dll";
            fd.Filter = "Module file (.dll)|*.dll";
            fd.Multiselect = true;

            var result = fd.ShowDialog();

            if (result == true)
            {
                foreach(var fileName in fd.FileNames)
                {
                    string file = fileName;

                    // Keeps only the file name after the last backslash.
                    int index = file.LastIndexOf(@"\");

                    if (index >= 0)
                       file = file.Remove(0, index + 1);

                    // "ud.dll" must be tested before "u.dll" and ".dll" because those also end a
                    // name ending in "ud.dll"; e.g. "Coreud.dll" and "Coreu.dll" both become
                    // "Core", and "Core.dll" becomes "Core" through the last branch.
                    if (file.EndsWith("ud.dll"))
                        file = file.Remove(file.Length - 6, 6);

                    else if (file.EndsWith("u.dll"))
                        file = file.Remove(file.Length - 5, 5);

                    else if (file.EndsWith(".dll"))
                        file = file.Remove(file.Length - 4, 4);

                    // New rows start unchecked, and no duplicate check is made, so picking a
                    // module twice gives two rows; on save the later row's value wins because
                    // SetValue overwrites the same name.
                    _myTraces.Add(new TraceInfo(file, false));                   
                }              
            }
        }

        /// <summary>
        /// Writes before closing so the list and flag survive the window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            save();
            this.Close();
        }

        /// <summary>
        /// CreateSubKey opens the key for writing, or creates it, so saving works even on first
        /// use.
        /// </summary>
        private void save()
        {
            RegistryKey rk = Registry.CurrentUser;
            if (rk != null)
            {
                // CreateSubKey
                var rk1 = @"SOFTWARE\QUADATO\QUADATO W3\Trace";
                var quadatoKey = rk.CreateSubKey(rk1);

                if (quadatoKey != null)
                {
                    //Clear registry entry
                    string[] subKeyValues = quadatoKey.GetValueNames();
                    // Deletes every existing value first so modules removed from the list vanish
                    // from the registry; false stops a missing value from throwing.
                    for (int i = 0; i < subKeyValues.Length; i++)
                    {
                        quadatoKey.DeleteValue(subKeyValues[i], false);
                    }

                    //Write regristry entry new
                    foreach (TraceInfo ti in _myTraces)
                    {
                        // Stored as "True"/"False" text, which the constructor reads back through
                        // bool.TryParse.
                        quadatoKey.SetValue(ti.ModuleName, ti.CBValue.ToString());
                    }                        
                }

                //write BreakOnAssert
                var rk2 = @"SOFTWARE\QUADATO\QUADATO W3\Assert";
                var quadatoAssertKey = rk.CreateSubKey(rk2);

                if (quadatoAssertKey != null)
                {
                    // IsChecked is a nullable bool; an indeterminate state writes text neither
                    // parse accepts, so the next start shows it as checked.
                    quadatoAssertKey.SetValue("BreakOnAssert", AssertBox.IsChecked.ToString());
                }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Closes without saving, so edits to the list and the flag are lost.
            this.Close();
        }
        #endregion
    }
}
