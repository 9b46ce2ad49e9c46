/*
 * Binds a WPF check box two-way to the Value of an IEnfModel and ties it into the owning dialog's
 * state manager. The box's bool state is converted to and from an upper-case "TRUE"/"FALSE"
 * string. SetModel can be reached directly, through the Model setter, or from the Loaded handler
 * when DataContext is a model. It loads the model, hooks the manager's validate, reload and save
 * events and the box's Checked/Unchecked events, then binds IsChecked. The flag m_bUpdateRuning is
 * raised while the control itself changes the check state, so those changes are not reported as
 * user edits. A context menu can reset the value to the model's default.
 */
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Quadato.ObsaDex.WPF.Controls
{
    /// <summary>
    /// Convert gives true only when the source's text, upper-cased, is exactly "TRUE". So "true",
    /// "True" and a bool true all check the box, while null, "yes" or "1" leave it unchecked.
    /// </summary>
    internal class BoolToUpperStringValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value.ToString().ToUpper() == "TRUE")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Upper-cases whatever the box reports, so true becomes "TRUE" and false becomes "FALSE".
        /// A null check state (indeterminate) also gives "FALSE".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                return value.ToString().ToUpper();
            }
            return "FALSE";
        }
        #endregion
    }

    public class EplCheckBox : System.Windows.Controls.CheckBox
    {
        /// <summary>
        /// Dialog reached through the model's user control; its state manager receives this box's
        /// change, validate, reload and save traffic. It stays null when that user control is not
        /// an IDialogState.
        /// </summary>
        private IDialogState m_IDialogState = null;
        /// <summary>
        /// Set while SetModel binds or ReloadDlg reloads; SetDialogModified ignores
        /// Checked/Unchecked while it is set.
        /// </summary>
        private bool m_bUpdateRuning = false;

        /// <summary>
        /// Registered without a change callback. Assigning it through a XAML binding or a style
        /// calls SetValue directly and skips SetModel's wiring; only the CLR setter, SetModel and
        /// the Loaded handler wire a model.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(IEnfModel),
            typeof(EplCheckBox), new UIPropertyMetadata(null));

        /// <summary>
        /// Points the default style key at this type, so themes look up an EplCheckBox style rather
        /// than the CheckBox one.
        /// </summary>
        static EplCheckBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EplCheckBox), new FrameworkPropertyMetadata(typeof(EplCheckBox)));
        }

        public EplCheckBox() : base()
        {
            // At run time the model is picked up once the control is loaded. In the designer there
            // is no model, so only a placeholder caption is shown.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Loaded += new System.Windows.RoutedEventHandler(EplCheckBoxLoaded);
            }
            else
            {
                Content = "EplCheckBox";
            }
        }

        /// <summary>
        /// Lets XAML supply the model through DataContext alone. The comparison with Model avoids
        /// reloading and rebinding when SetModel already ran with the same instance.
        /// </summary>
        public void EplCheckBoxLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is IEnfModel)
            {
                IEnfModel model = DataContext as IEnfModel;
                if (Model != model)
                {
                    SetModel(DataContext as IEnfModel);
                }
            }
        }

        /// <summary>
        /// Checked/Unchecked handler, attached in SetModel only when a dialog state exists, so
        /// m_IDialogState is set whenever it runs.
        /// </summary>
        public void SetDialogModified(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_bUpdateRuning && m_IDialogState != null && m_IDialogState.DialogStateManager != null)
            {
                // Only events raised by this box pass its name and state on, as "True" or "False";
                // setModified runs for any sender.
                if (sender == this)
                {
                    m_IDialogState.DialogStateManager.onChangeWPFControl(Name, IsChecked.ToString());
                }
                m_IDialogState.DialogStateManager.setModified();
            }
        }

        public IEnfModel Model
        {
            get
            {
                return (IEnfModel)GetValue(ModelProperty);
            }
            set
            {
                SetModel(value);
            }
        }

        /// <summary>
        /// Uses the binding's default trigger, which for IsChecked writes back on every change.
        /// </summary>
        public void SetModel(IEnfModel model)
        {
            SetModel(model, UpdateSourceTrigger.Default);
        }

        /// <summary>
        /// Old handlers are removed from the previous manager and from this box before new ones are
        /// added, so repeated calls never subscribe twice. Removing with a fresh delegate works
        /// because delegates compare by target and method. A null model only stores null in Model
        /// and leaves the old subscriptions and binding in place.
        /// </summary>
        public void SetModel(IEnfModel model, UpdateSourceTrigger updateTrigger)
        {
            SetValue(ModelProperty, model);
            if (model != null)
            {
                if (m_IDialogState != null && m_IDialogState.DialogStateManager != null)
                {
                    m_IDialogState.DialogStateManager.IsValidDlg -= new IsValidDlgEvent(IsValidDlg);
                    m_IDialogState.DialogStateManager.ReloadDlg -= new ReloadDlgEvent(ReloadDlg);
                    m_IDialogState.DialogStateManager.SaveDlg -= new SaveDlgEvent(SaveDlg);
                }
                Checked -= new RoutedEventHandler(SetDialogModified);
                Unchecked -= new RoutedEventHandler(SetDialogModified);
                // If the model's user control is not an IDialogState, neither manager handlers nor
                // Checked/Unchecked handlers are attached.
                m_IDialogState = model.GetUserControl() as IDialogState;
                if(m_IDialogState != null)
                {
                    if (m_IDialogState.DialogStateManager != null)
                    {
                        m_IDialogState.DialogStateManager.IsValidDlg += new IsValidDlgEvent(IsValidDlg);
                        m_IDialogState.DialogStateManager.ReloadDlg += new ReloadDlgEvent(ReloadDlg);
                        m_IDialogState.DialogStateManager.SaveDlg += new SaveDlgEvent(SaveDlg);
                    }
                    Checked += new RoutedEventHandler(SetDialogModified);
                    Unchecked += new RoutedEventHandler(SetDialogModified);
                }

                // Load is called before the binding exists, so the binding's first read of Value
                // comes after it.
                Model.Load();
                Binding bind = new Binding("Value");
                bind.Mode = BindingMode.TwoWay;
                bind.NotifyOnSourceUpdated = true;
                bind.NotifyOnTargetUpdated = true;
                bind.UpdateSourceTrigger = updateTrigger;
                bind.ValidatesOnDataErrors = true;
                // Maps the model's string Value to the box's state: "true" checks the box, and
                // checking it writes back "TRUE".
                bind.Converter = new BoolToUpperStringValueConverter();
                // The flag covers binding setup and the forced refresh, so Checked/Unchecked
                // raised by them do not mark the dialog modified. The finally block clears it even
                // if a step throws.
                m_bUpdateRuning = true;
                try
                {
                    SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bind);
                    // The Value path resolves against DataContext, so this makes the model the
                    // binding source; UpdateTarget then pulls the current Value into IsChecked.
                    DataContext = Model;
                    IsEnabled = Model.CanSet();
                    GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
                }
                finally
                {
                    m_bUpdateRuning = false;
                }
            }
        }

        /// <summary>
        /// Validation hook from the dialog manager, acting only while earlier checks have passed.
        /// It pushes IsChecked into Value so binding validation runs, and clears isValid on an
        /// error. An error with content is thrown as an exception, using the localized "Invalid
        /// Value Message" format when present or else the raw error. An error with null content
        /// only clears isValid.
        /// </summary>
        public void IsValidDlg(ref bool isValid)
        {
            if (isValid)
            {
                System.Windows.Data.BindingExpression be = GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
                if (be != null)
                {
                    be.UpdateSource();
                    isValid = (be.ValidationError == null);
                    if (be.ValidationError != null && be.ValidationError.ErrorContent != null)
                    {
                        string strMessage = Quadato.ObsaDex.WPF.Controls.SDKResources.GetStringValue("Invalid Value Message");
                        string strError = "";
                        if (strMessage != null)
                        {
                            strError = string.Format(strMessage, be.ValidationError.ErrorContent.ToString());
                        }
                        else
                        {
                            strError = be.ValidationError.ErrorContent.ToString();
                        }
                        throw new Exception(strError);
                    }
                }
            }
        }

        public void ReloadDlg()
        {
            // The early test skips a reload requested while SetModel or another reload is running.
            // The flag keeps check changes during the reload from marking the dialog modified.
            if (!m_bUpdateRuning)
            {
                m_bUpdateRuning = true;
                try
                {
                    if (Model != null)
                    {
                        Model.Reload();
                        // Editability is re-read because the reloaded model may allow or forbid
                        // setting differently.
                        IsEnabled = Model.CanSet();
                    }
                }
                finally
                {
                    m_bUpdateRuning = false;
                }
            }
        }

        public void SaveDlg()
        {
            if (Model != null)
            {
                Model.Save();
            }
        }

        #region ContextMenu Event

        /// <summary>
        /// OnAddContextMenu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AddContextMenu(object sender, ContextMenuEventArgs e)
        {
            // The menu is built only when the model offers a default, and only once per source
            // element; later openings reuse it as is.
            if (Model != null && Model.CanGetDefault())
            {
                FrameworkElement fe = e.Source as FrameworkElement;

                if (fe.ContextMenu == null)
                {
                    fe.ContextMenu = new ContextMenu();
                    ContextMenu contextMenu = fe.ContextMenu;
                    MenuItem menuItem;

                    menuItem = new MenuItem();
                    menuItem.Header = SDKResources.GetStringValue("ContextMenuSetDefault");
                    menuItem.Click += ContextMenuSetDefault;
                    contextMenu.Items.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// OnContextMenuOpening
        /// </summary>
        /// <param name="e"></param>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // The item is added before the base handler runs, so the menu about to open already
            // holds it.
            AddContextMenu(this, e);
            base.OnContextMenuOpening(e);
        }

        /// <summary>
        /// ContextMenuSetDefault
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuSetDefault(object sender, RoutedEventArgs e)
        {
            // The current check state is written into Value before Value is replaced by Default,
            // and Default is then pulled back into the box. Both refreshes are skipped when the
            // binding is missing or not Active/AsyncRequestPending.
            if (Model.CanGetDefault())
            {
                System.Windows.Data.BindingExpression be = GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
                bool bActive = be != null && (be.Status == System.Windows.Data.BindingStatus.Active || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending);

                // update Value (inref param) from IsChecked
                if (bActive)
                {
                    be.UpdateSource();
                }

                // edit Value (inref param)
                Model.Value = Model.Default;

                // update IsChecked from Value (inref param)
                if (bActive)
                {
                    be.UpdateTarget();
                }
            }
        }
        #endregion

        /// <summary>
        /// True only when a model is set and reports itself modified.
        /// </summary>
        public bool IsModified()
        {
            return Model != null && Model.IsModified();
        }
    }
}
