/*
 * A modal list picker used when a selection yields more than one configurable entry. The caller
 * fills the list through addBox before starting the dialog and reads getSelectedBox after it
 * returns. The chosen text is then used as a lookup key, so each entry string must match its key
 * exactly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Quadato.ObsaDex.WPF.Interfaces.DialogServices;

namespace Quadato.QuariLio.EdpAdapter
{
    /// <summary>
    /// Interaction logic for SelectBoxWPF.xaml
    /// </summary>
    public partial class SelectBoxWPF : UserControl, IDialog, IDialogComponentAccess
    {
        public SelectBoxWPF()
        {
            InitializeComponent();
        }
        public string Caption
        {
            get { return IxmeZo.EdpAdapter.Properties.Resources.SelectBox; }
        }

        public Boolean IsTabsheet
        {
            get { return false; }
        }

        public Object Context
        {
            set
            {
                m_Context = value as Quadato.DorvaLix.Base.Context;
            }
        }

        private Quadato.DorvaLix.Base.Context m_Context = null;

        private Quadato.ObsaDex.WPF.Interfaces.DialogServices.IDialogStateManager m_dlgStateMgr = null;
        public Quadato.ObsaDex.WPF.Interfaces.DialogServices.IDialogStateManager DialogStateManager
        {
            get { return m_dlgStateMgr; }
            set { m_dlgStateMgr = value; }
        }

        public void init()
        {
        }

        public Boolean isValid()
        {
            return true;
        }

        public void reload()
        {
        }

        public void save()
        {
        }

        private IDialogComponent m_IDialogComponent = null;
        public IDialogComponent Component
        {
            get { return m_IDialogComponent; }
            set { m_IDialogComponent = value; }
        }

        /// <summary>
        /// Items are plain strings shown in call order; the list itself does not reject duplicate
        /// entries.
        /// </summary>
        public void addBox(string boxName)
        {
            listBox.Items.Add(boxName);
        }

        /// <summary>
        /// Returns the text of the selected item, or null when nothing is selected, so callers must
        /// treat null as "no choice".
        /// </summary>
        public string getSelectedBox()
        {
            object selItem = listBox.SelectedItem;
            if (selItem != null)
            {
                return selItem.ToString();
            }
            return null;
        }
    }
}
