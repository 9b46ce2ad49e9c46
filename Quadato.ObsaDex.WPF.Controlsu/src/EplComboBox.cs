/*
 * Combo box whose Text is bound two-way to the Value of an IEnfModel, after the model has been
 * loaded. CanSet decides whether the box is enabled. SaveDlg first pushes the current text into
 * Value and then saves the model. ReloadDlg reloads the model and refreshes the enabled state. A
 * selection change marks the dialog as modified when the model's user control offers an
 * IDialogState with a manager.
 */
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Quadato.ObsaDex.WPF.Models;
using System.Windows.Controls;
using System.Windows.Data;

namespace Quadato.ObsaDex.WPF.Controls
{
    /// <summary>
    /// Combo box whose text is bound to a setting model's Value; the items may come from a scheme list.
    /// </summary>
    public class EplComboBox : ComboBox
    {
        /// <summary>
        /// Stays null until SetModel runs; SaveDlg and ReloadDlg do nothing before then.
        /// </summary>
        public IEnfModel Model { get; private set; }

        public void SetListModel(EnfTreeModelSchemeList listModel)
        {
            ItemsSource = listModel.Items;
        }

        public void SetModel(IEnfModel model)
        {
            Model = model;
            // Loaded before the binding is made, so the binding reads the loaded Value.
            model.Load();
            Binding bind = new Binding("Value");
            bind.Source = model;
            bind.Mode = BindingMode.TwoWay;
            SetBinding(ComboBox.TextProperty, bind);
            IsEnabled = model.CanSet();

            IDialogState dialogState = model.GetUserControl() as IDialogState;
            if (dialogState != null && dialogState.DialogStateManager != null)
            {
                // Each SetModel call adds one more handler.
                SelectionChanged += (sender, e) => dialogState.DialogStateManager.setModified();
            }
        }

        public void SaveDlg()
        {
            if (Model != null)
            {
                BindingExpression be = GetBindingExpression(ComboBox.TextProperty);
                if (be != null)
                {
                    // Writes text the binding has not yet passed on into Value, so that Save
                    // stores it.
                    be.UpdateSource();
                }
                Model.Save();
            }
        }

        public void ReloadDlg()
        {
            if (Model != null)
            {
                Model.Reload();
                // Reloading can change whether the setting may be set.
                IsEnabled = Model.CanSet();
            }
        }
    }
}
