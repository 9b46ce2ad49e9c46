/*
 * Maps a setting to a set of radio buttons, where the setting's Value is the index of the checked
 * button. The buttons are collected depth-first from the logical tree of the owner, or of the
 * group itself, and filtered by GroupName when one is given. SetModel loads the model, checks the
 * button at the stored index, and then hooks each button's Checked event to write its own index
 * back and to mark the dialog as modified.
 */
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Quadato.ObsaDex.WPF.Controls
{
    /// <summary>
    /// Radio buttons bound to a setting model: the setting holds the index of the checked button.
    /// The buttons are those inside the group, or those of an owner with the given GroupName.
    /// </summary>
    public class EplRadioGroup : ContentControl
    {
        /// <summary>
        /// Null with the parameterless constructor, so the search starts at the group itself.
        /// </summary>
        private readonly FrameworkElement m_owner;
        /// <summary>
        /// When null, every radio button found counts.
        /// </summary>
        private readonly string m_groupName;

        public EplRadioGroup()
        {
        }

        public EplRadioGroup(FrameworkElement owner, string groupName)
        {
            m_owner = owner;
            m_groupName = groupName;
        }

        public IEnfModel Model { get; private set; }

        private List<RadioButton> GetRadioButtons()
        {
            List<RadioButton> buttons = new List<RadioButton>();
            Collect(m_owner ?? (DependencyObject)this, buttons);
            return buttons;
        }

        private void Collect(DependencyObject parent, List<RadioButton> buttons)
        {
            // Depth-first order sets the indices. Example: buttons A and B inside a panel, then
            // button C, get 0, 1 and 2.
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                RadioButton button = child as RadioButton;
                // A button of another group is skipped, but its children are still searched.
                if (button != null && (m_groupName == null || button.GroupName == m_groupName))
                {
                    buttons.Add(button);
                }
                // Logical children can be plain objects such as strings; only DependencyObjects
                // are descended into.
                if (child is DependencyObject)
                {
                    Collect((DependencyObject)child, buttons);
                }
            }
        }

        public void SetModel(IEnfModel model)
        {
            Model = model;
            model.Load();
            List<RadioButton> buttons = GetRadioButtons();
            int index;
            // Value "1" with three buttons checks the second one; "-1", "3" or non-numeric text
            // checks none. This runs before the Checked handlers are attached, so the initial
            // check neither writes back nor marks the dialog modified.
            if (int.TryParse(model.Value, out index) && index >= 0 && index < buttons.Count)
            {
                buttons[index].IsChecked = true;
            }

            IDialogState dialogState = model.GetUserControl() as IDialogState;
            for (int i = 0; i < buttons.Count; i++)
            {
                // Captured per button, so each handler writes its own index.
                string value = i.ToString();
                buttons[i].IsEnabled = model.CanSet();
                buttons[i].Checked += (sender, e) =>
                {
                    // Only Checked writes to the model; the button that gets unchecked writes
                    // nothing.
                    Model.Value = value;
                    if (dialogState != null && dialogState.DialogStateManager != null)
                    {
                        dialogState.DialogStateManager.setModified();
                    }
                };
            }
        }

        public bool IsModified()
        {
            return Model != null && Model.IsModified();
        }

        public void SaveDlg()
        {
            if (Model != null)
            {
                Model.Save();
            }
        }
    }
}
