/*
 * Main window of a WPF viewer that converts a text logfile into an XML file in the temp folder and
 * shows it in a tree bound to the "dataxml" XmlDataProvider. The logfile comes from a single
 * command-line argument at startup or from the first file dropped on the tree. A right-click
 * stores the clicked tree item in a shared field and enables context menu entries: Copy puts the
 * node's msg attribute on the clipboard, and Expand or Collapse walks that item's children
 * recursively. Other menu items exit, choose the tree's font, or open a modal common-data window.
 */
using System;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Data;

using System.Windows.Input;

using System.Windows.Media;

using System.Xml;

using LogfileToXml;

using LogfileViewer;

using System.IO;



namespace ELogfileViewer

{

  /// <summary>

  /// Interaction logic for Window1.xaml

  /// </summary>

  public partial class Window1 : Window

  {

    /// <summary>
    /// Shared tree item, set by the right-click handler and by TextBlock_Loaded, and read by
    /// Expand, Collapse and WalkTreeView.
    /// </summary>
    TreeViewItem m_selectedTreeViewItem;



    #region Constructor

    public Window1()

    {

      InitializeComponent();



      // Get the command line parameters

      string[] commandLineParams = Environment.GetCommandLineArgs();

      // Index 0 of GetCommandLineArgs is the program itself, so a length of 2 means exactly one
      // argument. Any other count leaves the tree empty.
      switch (commandLineParams.Length)

      {

        case 2:

          {

            string cmdLine = commandLineParams[1];



            // Process single command line argument

            string logfileName = cmdLine;

            // The drop handler writes the same temp file, so each load overwrites the previous
            // XML.
            string fileToLoad = Path.GetTempPath() + @"\ELogFile.xml";

            XmlLogfileParser logFile = new XmlLogfileParser(fileToLoad, logfileName);

            logFile.transformTxtToXml();



            // Display xml file in tree

            XmlDataProvider provider = (XmlDataProvider)this.FindResource("dataxml");

            // Setting Source makes the provider load the converted file into the bound tree.
            provider.Source = new Uri(fileToLoad);

            break;

          }

      }



    }

    #endregion



    #region Event Handlers



    #region Drag & Drop

    private void treeView1_Drop(object sender, DragEventArgs e)

    {

      DataObject data = e.Data as DataObject;

      if ((data != null) && data.ContainsFileDropList())

      {

        // Only the first dropped file is converted, because the loop breaks after one pass.
        foreach (string logfileName in data.GetFileDropList())

        {

          string fileToLoad = Path.GetTempPath() + @"\ELogFile.xml";

          // Transform the logfile into xml that can be loaded into the tree view.

          XmlLogfileParser logFile = new XmlLogfileParser(fileToLoad, logfileName);

          logFile.transformTxtToXml();



          // Display xml file in tree

          XmlDataProvider provider = (XmlDataProvider)this.FindResource("dataxml");

          provider.Source = new Uri(fileToLoad);
          // Every drop uses the same temp Uri, so Refresh is called to reread the rewritten file.
          provider.Refresh();





          // Only try the first file

          break;

        }

      }

    }



    private void treeView1_DragEnter(object sender, DragEventArgs e)

    {



    }

    #endregion





    private void MenuItem_Exit_Click(object sender, RoutedEventArgs e)

    {

      Application.Current.Shutdown();

    }



    private void MenuItem_ChooseFont_Click(object sender, RoutedEventArgs e)

    {        

      ShowFontDialog();

    }

    private void ShowFontDialog()

    {

      // The dialog starts from treeView1's current font, and the result is applied back only when
      // ShowDialog returns true.
      FontDialogSample.FontChooser fontDlg = new FontDialogSample.FontChooser();



      // set the owner of fontchooser

      fontDlg.Owner = this;



      // set initial font properties to fontchooser

      fontDlg.SetPropertiesFromObject(this.treeView1);



      // set preview sample text of fontchooser

      fontDlg.PreviewSampleText = "Eplan Logfile Viewer";			

  

      // show fontchooser window as modal

      if ((bool)fontDlg.ShowDialog())

      {

        // set new resulted font properties to control

        fontDlg.ApplyPropertiesToObject(treeView1);

      }

    }



    #region TreeView ContextMenu Click Events

    /// <summary>
    /// All three entries start disabled and are enabled step by step. Expand or Collapse is enabled
    /// to match the item's state, but a node with a msg attribute gets only Copy. For example, a
    /// collapsed leaf with msg shows Copy alone.
    /// </summary>
    private void treeView1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)

    {

      //Menues default to disabled

      treeView1_ContextMenu_Copy.IsEnabled=false;

      treeView1_ContextMenu_Expand.IsEnabled=false;

      treeView1_ContextMenu_Collapse.IsEnabled=false;



      // Get the selected treeview item

      m_selectedTreeViewItem=VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;

      if(m_selectedTreeViewItem==null)

      {

        return;

      }



      // Focusing the item selects it, and the XML node is then read from treeView1.SelectedItem.
      m_selectedTreeViewItem.Focus();



      // Get the node for the selected item

      XmlLinkedNode xmlNode= this.treeView1.SelectedItem as XmlLinkedNode;

      if (xmlNode==null)

      {

        return;

      }



      // Copy only allowed if this node has an msg attribute

      XmlAttributeCollection attribs=xmlNode.Attributes;

      if(attribs==null)

      {

        return;

      }

      if(m_selectedTreeViewItem.IsExpanded)

      {

        treeView1_ContextMenu_Collapse.IsEnabled=true;

      }

      if(m_selectedTreeViewItem.IsExpanded==false)

      {

        treeView1_ContextMenu_Expand.IsEnabled=true;

      }



      // Check for msg node

      foreach(XmlAttribute locAttrib in attribs)

      {

        if (string.Compare(locAttrib.Name,"msg")==0)

        {

          treeView1_ContextMenu_Copy.IsEnabled=true;

          treeView1_ContextMenu_Expand.IsEnabled=false;

          treeView1_ContextMenu_Collapse.IsEnabled=false;

          return;

        }

      }

    }



    /// <summary>
    /// Climbs visual parents until a node of exactly type T; a derived type does not match. Returns
    /// null when none is found.
    /// </summary>
    private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)

    {

      while (source != null && source.GetType() != typeof(T))

        source = VisualTreeHelper.GetParent(source);



      return source;

    }



    private void MenuItem_ContextMenu_Copy(object sender, RoutedEventArgs e)

    {

      // Copy the .log file line to the clipboard

      string lineToCopy=string.Empty;



      // The right-click handler enables Copy only when the selected node has a msg attribute.
      XmlLinkedNode xmlNode= this.treeView1.SelectedItem as XmlLinkedNode;

      XmlAttributeCollection attribs=xmlNode.Attributes;

      foreach(XmlAttribute locAttrib in attribs)

      {

        if (string.Compare(locAttrib.Name,"msg")==0)

        {

          lineToCopy=locAttrib.Value;

          // The first msg attribute found is placed on the clipboard as plain text.
          Clipboard.SetData(DataFormats.Text,lineToCopy);

          return;

        }

      }

    }

    private void MenuItem_ContextMenu_Expand(object sender, RoutedEventArgs e)

    {

      if(m_selectedTreeViewItem==null)

      {

        return;

      }

      m_selectedTreeViewItem.IsExpanded=true;



      // The wait cursor is shown for the length of the recursive walk, then the saved cursor is
      // restored.
      Cursor sav = this.Cursor;

      this.Cursor = Cursors.Wait;



      WalkTreeView(m_selectedTreeViewItem,true);



      this.Cursor = sav;





    }



    /// <summary>
    /// Sets IsExpanded on every generated child container and recurses depth-first into children
    /// that have items. UpdateLayout runs first so containers for newly expanded items exist.
    /// ContainerFromIndex returns null for containers not yet generated, and those children are
    /// skipped.
    /// </summary>
    private void WalkTreeView(TreeViewItem tvItem, bool bExpand)

    {

      m_selectedTreeViewItem.UpdateLayout();



      // this for loops to avoid weird issue where not all items get expanded

      for(int i=0; i<tvItem.Items.Count; i++)

      {

        TreeViewItem tvChildItem = tvItem.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;

        if(tvChildItem!=null)

        {

          tvChildItem.IsExpanded=bExpand;





          if(tvChildItem.HasItems==true)

          {

            WalkTreeView(tvChildItem,bExpand);

          }

        }

      }
    }



    private void MenuItem_ContextMenu_Collapse(object sender, RoutedEventArgs e)

    {

      if(m_selectedTreeViewItem==null)

      {

        return;

      }

      // Collapses the clicked item, then the walk collapses all of its generated descendants.
      m_selectedTreeViewItem.IsExpanded=false;



      Cursor sav = this.Cursor;

      this.Cursor = Cursors.Wait;



      WalkTreeView(m_selectedTreeViewItem,false);



      this.Cursor = sav;





    }

    #endregion


    /// <summary>
    /// Sets bMatch to true when a msg attribute contains sFindText, using a case-sensitive IndexOf.
    /// Empty search text forces false. When there is no match, bMatch keeps its incoming value.
    /// </summary>
    private void checkNode(string sFindText, ref XmlLinkedNode xmlNode, ref bool bMatch)

    {

      if(sFindText==string.Empty)

      {

        bMatch=false;

        return;

      }



      XmlAttributeCollection attribs=xmlNode.Attributes;



      foreach(XmlAttribute locAttrib in attribs)

      {

        if (string.Compare(locAttrib.Name,"msg")==0)

        {

          // Check match



          if(locAttrib.Value.IndexOf(sFindText)>-1)

          {

            bMatch=true;

            return;

          }

        }

      }
    }

    #endregion


    /// <summary>
    /// Each TextBlock that loads overwrites the shared item with its own container and focuses it,
    /// so the last one loaded ends up focused.
    /// </summary>
    private void TextBlock_Loaded(object sender, RoutedEventArgs e)

    {

      // Get the selected treeview item

      m_selectedTreeViewItem=VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;

      if(m_selectedTreeViewItem!=null)

      {

        m_selectedTreeViewItem.Focus();

      }

    }

    private void MenuItem_CommonData_Click(object sender, RoutedEventArgs e)

    {

      // The grid's DataContext is a new DisplayCommonData instance, and the window is shown
      // modally.
      LogfileViewer.CommonDataWindow oWindow = new LogfileViewer.CommonDataWindow();

      oWindow.dataGrid.DataContext = new LogfileViewer.Common_Data_Dialog.DisplayCommonData();

      

      

      oWindow.ShowDialog();
    }
  }

}
