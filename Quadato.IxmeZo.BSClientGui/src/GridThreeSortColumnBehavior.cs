using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

///##########################################################################################################
/// <summary>
/// Behavior class to allow the datagrid to allow 3 types of sort rather than 2 (a,d,none).
/// Use   xmlns="clr-namespace:SortBehaviorCS"
///       SortBehaviorCS:GridThreeSortColumnBehavior.GridThreeSortColOnClick="True"
///       within the datagrid.
/// </summary>
namespace Quadato.IxmeZo.BSClientGui
{
    public class GridThreeSortColumnBehavior
    {
        //Dep property to add button sort model to wpf datagrid
        public static readonly DependencyProperty GridThreeSortColOnClickProperty =
                                                  DependencyProperty.RegisterAttached("GridThreeSortColOnClick", typeof(bool),
                                                  typeof(GridThreeSortColumnBehavior),    new UIPropertyMetadata(false,  new PropertyChangedCallback(OnGridThreeSortColOnClickChanged)));

        static List<DataGridColumnHeader> m_ColsCanSort = new List<DataGridColumnHeader>();

       // Getter and setter for property
        public static bool GetGridThreeSortColOnClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(GridThreeSortColOnClickProperty);
        }
        public static void SetGridThreeSortColOnClick(DependencyObject obj, bool value)
        {
            obj.SetValue(GridThreeSortColOnClickProperty, value);
        }

        // Logic that should be invoked on changing the property value (attaching to the actual buttons with switch)
        private static void OnGridThreeSortColOnClickChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = target as DataGrid;
            if (dataGrid == null)
                throw new InvalidOperationException("This behavior can be attached to DataGrid only.");

            if ((bool)e.NewValue && !(bool)e.OldValue)
            {
                dataGrid.Loaded += LoadedEvent;
                dataGrid.Unloaded += UnloadedEvent;
                AddRemoveClickEvent(true, target);

            }
            else if (!(bool)e.NewValue && (bool)e.OldValue)
            {
                dataGrid.Loaded -= LoadedEvent;
                dataGrid.Unloaded -= UnloadedEvent;
                AddRemoveClickEvent(false, target);
            }
        }

        private static void LoadedEvent(object sender, RoutedEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null)
                return;
            if (GetGridThreeSortColOnClick(dg))
                AddRemoveClickEvent(true, dg);
        }

        private static void UnloadedEvent(object sender, RoutedEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null)
                return;
            for (int i = m_ColsCanSort.Count - 1; i >= 0; i--)
            {
                DataGridColumnHeader header = m_ColsCanSort[i];
                if (FindGrid(header) == dg)
                {
                    if (header.Column != null)
                        header.Column.CanUserSort = true;
                    m_ColsCanSort.RemoveAt(i);
                }
            }
        }


        private static void AddRemoveClickEvent(bool bAdd, DependencyObject dep)
        {
            if (dep != null)
            {
                int iChildCount = VisualTreeHelper.GetChildrenCount(dep);
                for (int iChild = 0; iChild < iChildCount; iChild++)
                {
                    DependencyObject depChild = VisualTreeHelper.GetChild(dep, iChild);
                    DataGridColumnHeader dataGridColumnHeader = depChild as DataGridColumnHeader;
                    if (dataGridColumnHeader != null)
                    {
                        AddRemoveEventForButton(bAdd, dataGridColumnHeader);                        // Use recursion to find the parent "button" for the DataGridColumnHeader.
                    }
                    else
                    {
                        AddRemoveClickEvent(bAdd, depChild);                                        // Depth call back search.
                    }
                }
            }
        }

        private static void AddRemoveEventForButton(bool bAdd, DependencyObject dep)
        {
            ButtonBase btn = dep as ButtonBase;
            if (btn != null)
            {
                if (bAdd)
                {
                    btn.Click -= new RoutedEventHandler(OnClickColumn);
                    btn.Click += new RoutedEventHandler(OnClickColumn);     // Sort on column? IF the datagrid is locked can we still sort?
                }
                else
                {
                    btn.Click -= new RoutedEventHandler(OnClickColumn);
                }
                return;
            }

            if (dep != null)
            {
                int iChildCount = VisualTreeHelper.GetChildrenCount(dep);
                for (int iChild = 0; iChild < iChildCount; iChild++)
                {
                    DependencyObject depChild = VisualTreeHelper.GetChild(dep, iChild);
                    btn = depChild as Button;
                    if (btn != null)
                    {
                        if (bAdd)
                        {
                            btn.Click -= new RoutedEventHandler(OnClickColumn);
                            btn.Click += new RoutedEventHandler(OnClickColumn);     // Sort on column?
                        }
                        else
                        {
                            btn.Click -= new RoutedEventHandler(OnClickColumn);
                        }
                    }
                    AddRemoveEventForButton(bAdd, depChild);                        // Depth call back search.
                }
            }
        }

       /// <summary>
       /// If already sorted by a column and the same sort is clicked then turn off sort on that column.
       /// </summary>
       /// <param name="sender"></param>
        private static void OnClickColumn(object sender, RoutedEventArgs  e)
        {
            e.Handled = false;                                                          // Flag for the button click to finish processing this click.
            DataGridColumnHeader column = sender as DataGridColumnHeader;               // Obtain the sender button?
            DataGrid dg = FindGrid((DataGridColumnHeader)sender);
            if (column != null && dg != null)
            {
                if (column.CanUserSort)                                                 // Obtain if the column can sort?
                {
                    if (column.Column.SortDirection != null)                            // Is currently sorted for this column?
                    {
                        if (column.Column.SortDirection == System.ComponentModel.ListSortDirection.Descending)
                        {
                            column.Column.SortDirection = null;
                            ICollectionView oView = dg.ItemsSource != null ? CollectionViewSource.GetDefaultView(dg.ItemsSource) : dg.Items;
                            oView.SortDescriptions.Clear();
                            oView.Refresh();
                            e.Handled = true;                                               // Finished processing.
                            if (!m_ColsCanSort.Contains(column))
                            {
                                m_ColsCanSort.Add(column);
                            }
                            column.Column.CanUserSort = false;                               // Turn off sorting of column.
                        }
                    }
                }
                else                                                                        // We have turned off the 3 state sorting so return back to normal user sorting.
                {
                    if (m_ColsCanSort.Contains(column))
                    {
                        column.Column.CanUserSort = true;
                        m_ColsCanSort.Remove(column);
                    }
                }
            }
        }

        /// <summary>
        /// Recursion search for parent button.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static DataGridColumnHeader FindVisualParent(UIElement element)
        {
            UIElement parent = element;
            while (parent != null)
            {
                DataGridColumnHeader correctlyTyped = parent as DataGridColumnHeader;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }

        /// <summary>
        /// Recursion search for datagrid.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static DataGrid FindGrid(UIElement element)
        {
            UIElement parent = element;
            while (parent != null)
            {
                DataGrid correctlyTyped = parent as DataGrid;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }


    }
}
