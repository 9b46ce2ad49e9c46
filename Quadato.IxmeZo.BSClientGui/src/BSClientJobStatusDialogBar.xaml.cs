/*
 * Shows the batch server jobs held by the shared ClientReceiver instance in a read-only grid, with
 * status texts beneath it. init starts the receiver and binds the grid and both text blocks to its
 * DialogData, whose PercentVisibility also decides whether the percent column shows. Clicking the
 * header of an already sorted column clears the sort instead of reversing it. Two filter commands
 * each keep a persisted user setting; executing one stores the setting and asks the shared
 * DialogData to refilter all jobs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using Quadato.MiveVio.MultiuserMonitorClient;

using Quadato.BatchServer.Client;
using Quadato.JalteviaApi.Base;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System.Windows.Markup;
using System.Runtime.Versioning;

using Quadato.ObsaDex.WPF.Controls;
using Quadato.ObsaDex.WPF.Controls.Persistency;

namespace Quadato.IxmeZo.BSClientGui
{
    public partial class BSClientJobStatusDialogBar : UserControl, IDialogBar
    {
        private ClientReceiver m_receiver;

		/// <summary>
		/// Element state persisted under the BSClientJobStatus key. It is loaded in the constructor
		/// before InitializeComponent and handed to the host through ElementStateCollection.
		/// </summary>
		ElementStateCollection m_eleState = new ElementStateCollection();

        #region private
        Context m_Context;
        #endregion

        #region creation / destruction

        public BSClientJobStatusDialogBar()
        {
            m_eleState.Load("BSClientJobStatus");

            InitializeComponent();
        }
        #endregion
        #region members

        #region IDialog

        public bool IsTabsheet
        {
            get { return false; }
        }

        public string Caption
        {
            get
            {
                return Properties.Resources.BSClientJobStatusDialogTitle;
            }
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

        public object Context
        {
            set { m_Context = value as Context; }
        }

		IDialogStateManager m_dlgStateMgr;
		private IDialogComponent m_IDialogComponent;
		public IDialogStateManager DialogStateManager
        {
            get
            {
                return m_dlgStateMgr;
            }

            set
            {
                m_dlgStateMgr = value;
            }
        }
		/// <summary>
		/// Init function: loads data and init the GUI
		/// </summary>
		public void init()
        {
			// The receiver is one shared instance, so this bar and the filter commands read and
			// filter the same DialogData.
			m_receiver = ClientReceiver.Instance;
			m_receiver.Init();

            theGrid.DataContext = m_receiver.DialogData;

			// Set the DataContext for the status texts
			txtstatus.DataContext = m_receiver.DialogData;
			txtEplanstatus.DataContext = m_receiver.DialogData;

            // Visibility is assigned once here, not bound, so a later change in DialogData does
            // not reach the column.
            PercentCol.Visibility = m_receiver.DialogData.PercentVisibility;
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
        }

        public void close()
        {
        }
		#endregion

		#region IDialogBar

		public IElementStateCollection ElementStateCollection
		{
			get
			{
				return m_eleState;
			}
		}

		public int UniqueBarID
		{
			get
			{
				return 149;
			}
		}
		#endregion

		#endregion


		/// <summary>
		/// for removing default contextmenu of datagrid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NoContextMenu(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled keeps the DataGrid's default context menu from opening.
            e.Handled = true;
        }

        /// <summary>
        /// Same clearing step on the bubbling mouse-up. Once grid_Preview_Click has cleared the
        /// direction, the condition here fails and nothing happens.
        /// </summary>
        private void grid_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridColumnHeader)
            {
                DataGridColumnHeader h = sender as DataGridColumnHeader;
                if (h != null && h.CanUserSort)
                {
                    if (h.Column.SortDirection != null)
                    {
                        h.Column.SortDirection = null;
                        ICollectionView collectionView = CollectionViewSource.GetDefaultView(theGrid.ItemsSource);
                        collectionView.SortDescriptions.Clear();
                        collectionView.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// Runs on the tunnelling mouse-up, before the header handles its click. A sortable header
        /// that already shows a direction loses it, and the default view's sort descriptions are
        /// cleared and refreshed, so rows return to source order. Marking the event handled keeps
        /// the header from applying a new sort on this click. Example: one click sorts ascending,
        /// and the next click clears the sort.
        /// </summary>
        private void grid_Preview_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridColumnHeader)
            {
                DataGridColumnHeader h = sender as DataGridColumnHeader;
                if (h != null && h.CanUserSort)
                {
                    if (h.Column.SortDirection != null)
                    {
                        h.Column.SortDirection = null;
                        ICollectionView collectionView = CollectionViewSource.GetDefaultView(theGrid.ItemsSource);
                        collectionView.SortDescriptions.Clear();
                        collectionView.Refresh();
                        e.Handled = true;
                    }
                }
            }
        }
    }






/// <summary>
/// Multi value converter returning the first value
/// </summary>
public class TriggerConverter : IMultiValueConverter
	{
		/// <summary>
		/// Passes the first bound value through; further values in the MultiBinding only make it
		/// re-evaluate when they change. With no values the target is left as it is.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(values.Length < 1)
				return Binding.DoNothing;
			
			return values[0];
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only: a MultiBinding that writes back through this converter throws.
			throw new NotSupportedException();
		}
	}

        public class DateTimeConverter : IValueConverter
        {
            /// <summary>
            /// DateTime.MinValue stands for no time and shows as an empty string. Other times use
            /// the current culture's short date pattern, then a space, then the long time pattern
            /// with seconds.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                DateTime s = (DateTime)value;
                if (s == DateTime.MinValue)
                {
                    return "";
                }
                return s.ToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Text that parses becomes a DateTime; anything else is returned unchanged.
                DateTime err;
                if (DateTime.TryParse(value.ToString(), out err))
                {
                    return err;
                }
                return value;
            }
        }
        public class ClientCommand
        {
            /// <summary>
            /// Turns a DataGrid cell selection into its distinct job items in first-seen order, so
            /// a row with several selected cells appears once. A parameter that is not a list of
            /// DataGridCellInfo gives an empty list.
            /// </summary>
            public List<BSClientDialogData.BSClientDialogDataItem> GetSelList(object parameter)
            {
                List<BSClientDialogData.BSClientDialogDataItem> reqList = new List<BSClientDialogData.BSClientDialogDataItem>();
                IList<DataGridCellInfo> reqSelection = parameter as IList<DataGridCellInfo>;
                if (reqSelection != null)
                {
                    foreach (DataGridCellInfo cell in reqSelection)
                    {
                        BSClientDialogData.BSClientDialogDataItem curItem = cell.Item as BSClientDialogData.BSClientDialogDataItem;
                        if (curItem != null && !reqList.Contains(curItem))
                        {
                            reqList.Add(curItem);
                        }
                    }
                }
                return reqList;
            }
        }
        

public class FilterMineCommand : ClientCommand, ICommand
{
    /// <summary>
    /// Cached value of the ShowMyJobsOnly user setting; m_bIsCheckedValueInit records whether it
    /// has been loaded yet.
    /// </summary>
    bool m_bIsCheckedValue;
    bool m_bIsCheckedValueInit;

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    /// <summary>
    /// Writes the cached value to the user setting and refilters the shared job list. Until
    /// IsChecked has been read or set, the cache is not loaded, so this returns without writing a
    /// default false over the stored setting.
    /// </summary>
    public void Execute(object parameter)
    {
        if(!m_bIsCheckedValueInit)
            return;

        Settings s = new Settings();
        s.SetBoolSetting("USER.Quadato@BSClientLog.ShowMyJobsOnly", m_bIsCheckedValue, 0);
        ClientReceiver r = ClientReceiver.Instance;
        r.DialogData.FilterAllObjects();
    }

    public bool IsChecked
    {
        get
        {
            if (!m_bIsCheckedValueInit)
            {
                m_bIsCheckedValueInit = true;
                Settings s = new Settings();
                m_bIsCheckedValue = s.GetBoolSetting("USER.Quadato@BSClientLog.ShowMyJobsOnly", 0);
            }
            return m_bIsCheckedValue;
        }
        // Loads the stored setting and marks it loaded first; otherwise a later get would reload
        // the setting and discard this value. The new value only reaches the setting when Execute
        // runs.
        set
        {

            if (!m_bIsCheckedValueInit)
            {
                m_bIsCheckedValueInit = true;
                Settings s = new Settings();
                m_bIsCheckedValue = s.GetBoolSetting("USER.Quadato@BSClientLog.ShowMyJobsOnly", 0);
            }
            if (value != m_bIsCheckedValue)
            {
                m_bIsCheckedValue = value;
            }
        }
    }
}

/// <summary>
/// Same lazy-load, cache and persist pattern as FilterMineCommand, for the ShowWaitingJobsOnly
/// setting.
/// </summary>
public class FilterWaitingCommand : ClientCommand, ICommand
{
    bool m_bIsCheckedValue;
    bool m_bIsCheckedValueInit;

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    public void Execute(object parameter)
    {
        if(!m_bIsCheckedValueInit)
            return;
            
        Settings s = new Settings();
        s.SetBoolSetting("USER.Quadato@BSClientLog.ShowWaitingJobsOnly", m_bIsCheckedValue, 0);
        ClientReceiver r = ClientReceiver.Instance;
        r.DialogData.FilterAllObjects();
    }

    public bool IsChecked
    {
        get
        {
            if (!m_bIsCheckedValueInit)
            {
                m_bIsCheckedValueInit = true;
                Settings s = new Settings();
                m_bIsCheckedValue = s.GetBoolSetting("USER.Quadato@BSClientLog.ShowWaitingJobsOnly", 0);
            }
            return m_bIsCheckedValue;
        }
        set
        {
            if (!m_bIsCheckedValueInit)
            {
                m_bIsCheckedValueInit = true;
                Settings s = new Settings();
                m_bIsCheckedValue = s.GetBoolSetting("USER.Quadato@BSClientLog.ShowWaitingJobsOnly", 0);
            }
            if (value != m_bIsCheckedValue)
            {
                m_bIsCheckedValue = value;
            }
        }
    }
}
}
