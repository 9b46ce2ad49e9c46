/*
 * A text box bound two-way to the Value of an IEnfModel and tied into the owning dialog's state
 * manager, which it holds only through a weak reference. SetModel is reached through the Model
 * setter or the Loaded handler when DataContext is a model. It detaches from any previous manager,
 * subscribes to the new one's validate, reload and save events, hooks TextChanged and binds Text.
 * Text edits pass through SetDialogModified, which may lock the box when the model refuses editing
 * and reports changes to the manager. The protected m_bUpdateRuning flag keeps control-driven
 * changes out of that path. A context menu built on first opening offers clipboard,
 * special-character, multilanguage and default-value actions, and their enabled states are
 * refreshed each time it opens.
 */
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quadato.ObsaDex.WPF.Controls
{
    public class EplTextBox : TextBox
	{
        /// <summary>
        /// Weak so the control does not keep the dialog alive; callers test IsAlive before casting
        /// Target. Its Target is null when the model's user control is not an IDialogState.
        /// </summary>
        protected WeakReference m_IDialogState = null;
		/// <summary>
		/// Shared with derived classes. It is set while SetModel binds, while ReloadDlg reloads and
		/// while SetDialogModified runs.
		/// </summary>
		protected bool m_bUpdateRuning = false;

		/// <summary>
		/// Registered without a change callback, so setting it through a XAML binding or a style
		/// skips SetModel's wiring.
		/// </summary>
		public static readonly DependencyProperty ModelProperty =
			DependencyProperty.Register("Model", typeof(IEnfModel),
			typeof(EplTextBox), new UIPropertyMetadata(null));

		static EplTextBox()
		{
			// Makes themes look up an EplTextBox style instead of the TextBox one.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EplTextBox), new FrameworkPropertyMetadata(typeof(EplTextBox)));
		}

		public EplTextBox() : base()
		{
			// At run time the model is wired once loaded; in the designer only placeholder text is
			// shown.
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				Loaded += new System.Windows.RoutedEventHandler(EplTextBoxLoaded);
			}
			else
            {
				Text = "EplTextBox";
            }
		}

		/// <summary>
		/// Adopts a model found in DataContext unless it is already the current one, then applies
		/// the optional red-border style.
		/// </summary>
		public void EplTextBoxLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			if (DataContext is IEnfModel)
			{
				IEnfModel model = DataContext as IEnfModel;
				if (Model != model)
				{
					SetModel(DataContext as IEnfModel);
				}
			}

            // check setting for DevMode
            Settings settings = new Settings();
            // The style is applied only when the user setting exists and reads true.
            // TryFindResource gives null when no "RedBorder" resource is in scope.
            if (settings.ExistSetting("USER.Quadato@ObsaDex@WPF.GUI.RedBorder"))
            {
                if (settings.GetBoolSetting("USER.Quadato@ObsaDex@WPF.GUI.RedBorder", 0))
                {
                    Style = (Style)TryFindResource("RedBorder");
                }
            }
        }

		/// <summary>
		/// TextChanged handler, attached only when the dialog reference is alive, so m_IDialogState
		/// is set whenever it runs. It ignores changes made while the flag is set or before the box
		/// is loaded. It also sets the flag itself, so any TextChanged raised inside it is ignored.
		/// </summary>
		public void SetDialogModified(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
            if (!m_bUpdateRuning && IsLoaded)
            {
                m_bUpdateRuning = true;
                try
                {
                    // A read-only box never marks the dialog modified. When the box is editable,
                    // the model decides through CanStartEdit; a refusal turns the box read-only
                    // and the dialog is not marked modified.
                    bool bModified = !IsReadOnly;
                    if (bModified && Model != null)
                    {
                        bModified = Model.CanStartEdit(); // only the first time on edit a property

                        // disable writing
                        if (!bModified)
                        {
                            IsReadOnly = true;
                        }
                    }

                    // The control name and text go to the manager only for this box's own events;
                    // setModified depends only on bModified.
                    if (m_IDialogState.IsAlive && ((IDialogState)m_IDialogState.Target).DialogStateManager != null)
                    {
                        if (sender == this)
                        {
                            ((IDialogState)m_IDialogState.Target).DialogStateManager.onChangeWPFControl(Name, Text);
                        }
                        if (bModified)
                        {
                            ((IDialogState)m_IDialogState.Target).DialogStateManager.setModified();
                        }
                    }
                }
                finally
                {
                    m_bUpdateRuning = false;
                }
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
		/// Uses the binding's default trigger, which for TextBox.Text writes back when focus is
		/// lost.
		/// </summary>
		public void SetModel(IEnfModel model)
        {
			SetModel(model, UpdateSourceTrigger.Default);
		}

        /// <summary>
        /// The caller chooses when the binding writes back; for example, PropertyChanged pushes
        /// every keystroke instead of waiting for focus loss. A null model only stores null in
        /// Model and leaves earlier wiring untouched.
        /// </summary>
        public void SetModel(IEnfModel model, UpdateSourceTrigger updateTrigger)
        {
			SetValue(ModelProperty, model);
			if (model != null)
			{
                // Handlers are detached from the previous manager and TextChanged is removed
                // first, so repeated calls never subscribe twice.
                if (m_IDialogState != null && m_IDialogState.IsAlive)
                {
                    UnloadedTextBox(this, null);
                }
                TextChanged -= new TextChangedEventHandler(SetDialogModified);
                // If GetUserControl gives no IDialogState, the weak reference wraps null and
                // IsAlive is false. In that case neither the manager events nor TextChanged are
                // hooked.
                m_IDialogState = new WeakReference(model.GetUserControl() as IDialogState);
                if(m_IDialogState.IsAlive)
                {
                    if (((IDialogState)m_IDialogState.Target).DialogStateManager != null)
                    {
                        ((IDialogState)m_IDialogState.Target).DialogStateManager.IsValidDlg += new IsValidDlgEvent(IsValidDlg);
                        ((IDialogState)m_IDialogState.Target).DialogStateManager.ReloadDlg += new ReloadDlgEvent(ReloadDlg);
                        ((IDialogState)m_IDialogState.Target).DialogStateManager.SaveDlg += new SaveDlgEvent(SaveDlg);
                    }
                    TextChanged += new TextChangedEventHandler(SetDialogModified);
                }

				// Load runs before the binding exists, so the binding's first read of Value comes
				// after it.
				model.Load();
                Binding bind = new Binding("Value");
                bind.Mode = BindingMode.TwoWay;
                bind.NotifyOnSourceUpdated = true;
                bind.NotifyOnTargetUpdated = true;
                bind.UpdateSourceTrigger = updateTrigger;
                bind.ValidatesOnDataErrors = true;
				// The flag keeps TextChanged raised while the binding is attached from being
				// treated as a user edit.
				m_bUpdateRuning = true;
				try
				{
					SetBinding(TextBox.TextProperty, bind);
					// A DataContext that is itself bound, or already equal to the model, is left
					// alone. Otherwise the model becomes the source for the Value path.
					if (GetBindingExpression(TextBox.DataContextProperty) == null && DataContext != model)
					{
						DataContext = model;
					}
				}
				finally
				{
					m_bUpdateRuning = false;
				}
                // These run after the flag is cleared, so a TextChanged raised by the refresh is
                // not suppressed by the flag. IsReadOnly is set first, and SetDialogModified reads
                // it.
                IsReadOnly = !Model.CanSet();
                GetBindingExpression(TextBox.TextProperty).UpdateTarget();
			}
		}

        /// <summary>
        /// Removes the three manager handlers. Target is cast without a check, so the weak
        /// reference must be alive; SetModel calls this with null arguments after testing IsAlive.
        /// </summary>
        public void UnloadedTextBox(object sender, RoutedEventArgs e)
        {
            if (((IDialogState)m_IDialogState.Target).DialogStateManager != null)
            {
                ((IDialogState)m_IDialogState.Target).DialogStateManager.IsValidDlg -= new IsValidDlgEvent(IsValidDlg);
                ((IDialogState)m_IDialogState.Target).DialogStateManager.ReloadDlg -= new ReloadDlgEvent(ReloadDlg);
                ((IDialogState)m_IDialogState.Target).DialogStateManager.SaveDlg -= new SaveDlgEvent(SaveDlg);
            }
        }

		/// <summary>
		/// Validation hook, acting only while earlier checks have passed. It pushes Text into Value
		/// so binding validation runs and clears isValid on an error. An error with content is
		/// thrown as an exception, formatted with the localized "Invalid Value Message" when
		/// present or else taken raw. An error with null content only clears isValid.
		/// </summary>
		public void IsValidDlg(ref bool isValid)
		{
			if (isValid)
			{
				System.Windows.Data.BindingExpression be = GetBindingExpression(TextBox.TextProperty);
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
			// Skips a reload requested while another update runs. The flag keeps text changes
			// caused by the reload from marking the dialog modified.
			if (!m_bUpdateRuning)
			{
				m_bUpdateRuning = true;
				try
				{
					if (Model != null)
					{
						Model.Reload();
						// Editability is re-read after the reload.
						IsReadOnly = !Model.CanSet();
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
			// Save hook; does nothing without a model.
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
		public virtual void AddContextMenu(object sender, ContextMenuEventArgs e)
		{
            // The menu is created once per source element and cached on it. Whether the
            // multilanguage and default items exist is fixed by the model at that first opening,
            // while enabled states are recomputed below on every opening.
            if (Model != null)
            {
                bool bCanSet = Model.CanSet();

                FrameworkElement fe = e.Source as FrameworkElement;
                ContextMenu contextMenu = fe.ContextMenu;
                if (contextMenu == null)
                {
                    fe.ContextMenu = new ContextMenu();
                    contextMenu = fe.ContextMenu;

                    // Init ContextMenu
                    MenuItem menuItem;

                    // ClipBoard
                    menuItem = new MenuItem();
                    menuItem.Header = SDKResources.GetStringValue("ContextMenuCut");
                    menuItem.Click += ContextMenuCut;
                    contextMenu.Items.Add(menuItem);

                    menuItem = new MenuItem();
                    menuItem.Header = SDKResources.GetStringValue("ContextMenuCopy");
                    menuItem.Click += ContextMenuCopy;
                    contextMenu.Items.Add(menuItem);

                    menuItem = new MenuItem();
                    menuItem.Header = SDKResources.GetStringValue("ContextMenuPaste");
                    menuItem.Click += ContextMenuPaste;
                    contextMenu.Items.Add(menuItem);

                    menuItem = new MenuItem();
                    menuItem.Header = SDKResources.GetStringValue("ContextMenuDelete");
                    menuItem.Click += ContextMenuDelete;
                    contextMenu.Items.Add(menuItem);

                    Separator separator = new Separator();
                    contextMenu.Items.Add(separator);

                    // SelectAll
                    menuItem = new MenuItem();
                    menuItem.Header = SDKResources.GetStringValue("ContextMenuSelectAll");
                    menuItem.Click += ContextMenuSelectAll;
                    contextMenu.Items.Add(menuItem);

                    separator = new Separator();
                    contextMenu.Items.Add(separator);

                    // Special Character
                    menuItem = new MenuItem();
                    menuItem.Header = SDKResources.GetStringValue("ContextMenuSpecialCharacter");
                    menuItem.Click += ContextMenuSpecialCharacter;
                    contextMenu.Items.Add(menuItem);

                    // Multilanguage
                    if (Model.IsMultilanguage())
                    {
                        separator = new Separator();
                        contextMenu.Items.Add(separator);

                        // translate
                        menuItem = new MenuItem();
                        menuItem.Header = SDKResources.GetStringValue("ContextMenuTranslate");
                        menuItem.Click += ContextMenuTranslate;
                        contextMenu.Items.Add(menuItem);

                        // deleteTranslations
                        menuItem = new MenuItem();
                        menuItem.Header = SDKResources.GetStringValue("ContextMenuDeleteTranslations");
                        menuItem.Click += ContextMenuDeleteTranslations;
                        contextMenu.Items.Add(menuItem);

                        // EditMultilanguage
                        menuItem = new MenuItem();
                        menuItem.Header = SDKResources.GetStringValue("ContextMenuEditMultilanguage");
                        menuItem.Click += ContextMenuEditMultilanguage;
                        contextMenu.Items.Add(menuItem);
                    }

                    if (Model.CanGetDefault())
                    {
                        separator = new Separator();
                        contextMenu.Items.Add(separator);

                        menuItem = new MenuItem();
                        menuItem.Header = SDKResources.GetStringValue("ContextMenuSetDefault");
                        menuItem.Click += ContextMenuSetDefault;
                        contextMenu.Items.Add(menuItem);
                    }

                }

                // Items are told apart by localized header. Cut and Delete need an editable model
                // and a selection, Copy needs only a selection, and every other MenuItem,
                // including Paste and Select All, needs an editable model. For example, a
                // read-only model with text selected leaves only Copy enabled. Separators are
                // skipped.
                foreach (object item in contextMenu.Items)
                {
                    if (item is MenuItem mi)
                    {
                        string header = mi.Header.ToString();
                        if (header == SDKResources.GetStringValue("ContextMenuCut") 
                            || header == SDKResources.GetStringValue("ContextMenuDelete"))
                        {
                            mi.IsEnabled = bCanSet && SelectionLength > 0;
                        }
                        else if (header == SDKResources.GetStringValue("ContextMenuCopy"))
                        {
                            mi.IsEnabled = SelectionLength > 0;
                        }
                        else
                        {
                            mi.IsEnabled = bCanSet;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// OnContextMenuOpening
		/// </summary>
		/// <param name="e"></param>
		protected override void OnContextMenuOpening(ContextMenuEventArgs e)
		{
			// Builds or refreshes the menu just before it opens.
			AddContextMenu(this, e);
		}

		/// <summary>
		/// ContextMenuCut
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ContextMenuCut(object sender, RoutedEventArgs e)
		{
            this.Cut();
        }

		/// <summary>
		/// ContextMenuCopy
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ContextMenuCopy(object sender, RoutedEventArgs e)
		{
             this.Copy();
        }

		/// <summary>
		/// ContextMenuPaste
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ContextMenuPaste(object sender, RoutedEventArgs e)
		{
            this.Paste();
        }

		/// <summary>
		/// ContextMenuDelete
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ContextMenuDelete(object sender, RoutedEventArgs e)
		{
            // Removes the selected span by joining the text before and after it. For example,
            // "abcdef" with start 2 and length 3 becomes "abf", and the caret stays at 2 with
            // nothing selected.
            int iSelectionStart = SelectionStart;
            int iSelectionLength = SelectionLength;

            // edit Text (source)
            string strText = Text.Substring(0, iSelectionStart)
                             + Text.Substring(iSelectionStart + iSelectionLength, Text.Length - iSelectionStart - iSelectionLength);
			// Text -> SetDialogModified
			Text = strText;

            SelectionStart = iSelectionStart;
            SelectionLength = 0;
        }

		/// <summary>
		/// ContextMenuSelectAll
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ContextMenuSelectAll(object sender, RoutedEventArgs e)
		{
			this.SelectAll();
		}

		/// <summary>
		/// ContextMenuSpecialCharacter
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ContextMenuSpecialCharacter(object sender, RoutedEventArgs e)
		{
            // The dialog returns the chosen characters through str; when it returns false the text
            // is left untouched.
            SpecialCharacterDialogProxy proxy = new SpecialCharacterDialogProxy();

            string str = "";
            // show CharacterDialog
            if (proxy.showDialog(ref str))
            {
                string strText = Text;
                int iSelectionStart = SelectionStart;
                int iSelectionLength = SelectionLength;

                // edit Text (source)
                string strEdit = strText.Substring(0, iSelectionStart);
                // The chosen text replaces the selection. For example, "abcdef" with start 1,
                // length 2 and "x" gives "axdef".
                strEdit += str;
                strEdit += strText.Substring(iSelectionStart + iSelectionLength, strText.Length - iSelectionStart - iSelectionLength);
				// Text -> SetDialogModified
				Text = strEdit;
			}
		}

		/// <summary>
		/// ContextMenuSetDefault
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ContextMenuSetDefault(object sender, RoutedEventArgs e)
		{
            // The current text is written into Value before Value is replaced by Default, and
            // Default is then pulled back into the box. Both refreshes are skipped when the
            // binding is missing or not Active/AsyncRequestPending.
            if (Model.CanGetDefault())
            {
                System.Windows.Data.BindingExpression be = GetBindingExpression(TextBox.TextProperty);

                // update Value (inref param) from TextBox.Text
                if (be != null)
                {
                    if (be.Status == System.Windows.Data.BindingStatus.Active
                        || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                    {
                        be.UpdateSource();
                    }
                }

                // edit Value (inref param)
                Model.Value = Model.Default;

                // update TextBox.Text from Value (inref param)
                if (be != null)
                {
                    if (be.Status == System.Windows.Data.BindingStatus.Active
                        || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                    {
                        be.UpdateTarget();
                    }
                }
            }
        }

        /// <summary>
        /// ContextMenuTranslate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuTranslate(object sender, RoutedEventArgs e)
        {
            // Pushes the shown text into Value so the model translates what the user sees. The
            // text is refreshed and the dialog marked modified only when Translate returns true
            // and a binding exists.
            System.Windows.Data.BindingExpression be = GetBindingExpression(TextBox.TextProperty);

            // update Value (inref param) from TextBox.Text
            if (be != null)
            {
                if (be.Status == System.Windows.Data.BindingStatus.Active
                    || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                {
                    be.UpdateSource();
                }
            }

            // edit Value (inref param)
            if (Model.Translate())
            {
                // update TextBox.Text from Value (inref param)
                if (be != null)
                {
                    if (be.Status == System.Windows.Data.BindingStatus.Active
                        || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                    {
                        be.UpdateTarget();
                    }
                    if (m_IDialogState.IsAlive && ((IDialogState)m_IDialogState.Target).DialogStateManager != null)
                    {
                        ((IDialogState)m_IDialogState.Target).DialogStateManager.setModified();
                    }
                }
            }
        }

        /// <summary>
        /// ContextMenuDeleteTranslations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuDeleteTranslations(object sender, RoutedEventArgs e)
        {
            // Same push, model call, refresh and mark-modified sequence as translating, driven by
            // DeleteTranslations returning true.
            System.Windows.Data.BindingExpression be = GetBindingExpression(TextBox.TextProperty);

            // update Value (inref param) from TextBox.Text
            if (be != null)
            {
                if (be.Status == System.Windows.Data.BindingStatus.Active
                    || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                {
                    be.UpdateSource();
                }
            }

            // edit Value (inref param)
            if (Model.DeleteTranslations())
            {
                // update TextBox.Text from Value (inref param)
                if (be != null)
                {
                    if (be.Status == System.Windows.Data.BindingStatus.Active
                        || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                    {
                        be.UpdateTarget();
                    }
                    if (m_IDialogState.IsAlive && ((IDialogState)m_IDialogState.Target).DialogStateManager != null)
                    {
                        ((IDialogState)m_IDialogState.Target).DialogStateManager.setModified();
                    }
                }
            }
        }

        /// <summary>
        /// ContextMenuEditMultilanguage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuEditMultilanguage(object sender, RoutedEventArgs e)
        {
            // Same sequence around the model's multilanguage dialog; the text is refreshed only
            // when that dialog returns true.
            System.Windows.Data.BindingExpression be = GetBindingExpression(TextBox.TextProperty);
            // update Value (inref param) from TextBox.Text
            if (be != null)
            {
                if (be.Status == System.Windows.Data.BindingStatus.Active
                    || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                {
                    be.UpdateSource();
                }
            }

            // edit Value (inref param)
            if (Model.StartEditMultilanguageDialog())
            {
                // update TextBox.Text from Value (inref param)
                if (be != null)
                {
                    if (be.Status == System.Windows.Data.BindingStatus.Active
                        || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                    {
                        be.UpdateTarget();
                    }
                    if (m_IDialogState.IsAlive && ((IDialogState)m_IDialogState.Target).DialogStateManager != null)
                    {
                        ((IDialogState)m_IDialogState.Target).DialogStateManager.setModified();
                    }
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
