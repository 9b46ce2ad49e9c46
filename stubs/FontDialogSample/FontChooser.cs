// Stand-in for the WPF "FontDialogSample" font chooser (outside sample code, not served as a package):
// a small modal window with the members 018's Window1 calls; it reads the font of an object, lets the user
// pick family, size, bold and italic with a preview, and writes the chosen font back.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FontDialogSample
{
    /// <summary>
    /// The controls are built in code, and each change of family, size, bold or italic reapplies
    /// the choice to the preview through ApplyTo, the same routine that writes it to the caller's
    /// object. Bold means a weight at or above Bold and italic any style but Normal. Stretch is
    /// only carried over, and a size that does not parse or is not above zero is left untouched.
    /// </summary>
    public class FontChooser : Window
    {
        ListBox m_families = new ListBox { Height = 200 };
        TextBox m_size = new TextBox();
        CheckBox m_bold = new CheckBox { Content = "Bold" };
        CheckBox m_italic = new CheckBox { Content = "Italic" };
        TextBlock m_preview = new TextBlock { Margin = new Thickness(0, 6, 0, 6), Height = 40 };
        FontStretch m_stretch = FontStretches.Normal;

        public FontChooser()
        {
            Title = "Font";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_families.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
            m_families.SelectionChanged += (s, e) => UpdatePreview();
            m_size.TextChanged += (s, e) => UpdatePreview();
            m_bold.Click += (s, e) => UpdatePreview();
            m_italic.Click += (s, e) => UpdatePreview();
            Button ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 6, 0) };
            ok.Click += (s, e) => DialogResult = true;
            Button cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            foreach (UIElement element in new UIElement[] { m_families, m_size, m_bold, m_italic, m_preview, buttons })
                panel.Children.Add(element);
            Content = panel;
        }

        public string PreviewSampleText
        {
            get { return m_preview.Text; }
            set { m_preview.Text = value; }
        }

        public void SetPropertiesFromObject(DependencyObject obj)
        {
            m_families.SelectedItem = obj.GetValue(Control.FontFamilyProperty);
            m_families.ScrollIntoView(m_families.SelectedItem);
            m_size.Text = obj.GetValue(Control.FontSizeProperty).ToString();
            m_bold.IsChecked = (FontWeight)obj.GetValue(Control.FontWeightProperty) >= FontWeights.Bold;
            m_italic.IsChecked = (FontStyle)obj.GetValue(Control.FontStyleProperty) != FontStyles.Normal;
            m_stretch = (FontStretch)obj.GetValue(Control.FontStretchProperty);
            UpdatePreview();
        }

        public void ApplyPropertiesToObject(DependencyObject obj)
        {
            ApplyTo(obj);
        }

        void UpdatePreview()
        {
            ApplyTo(m_preview);
        }

        void ApplyTo(DependencyObject obj)
        {
            if (m_families.SelectedItem != null)
                obj.SetValue(Control.FontFamilyProperty, m_families.SelectedItem);
            double size;
            if (double.TryParse(m_size.Text, out size) && size > 0)
                obj.SetValue(Control.FontSizeProperty, size);
            obj.SetValue(Control.FontWeightProperty, m_bold.IsChecked == true ? FontWeights.Bold : FontWeights.Normal);
            obj.SetValue(Control.FontStyleProperty, m_italic.IsChecked == true ? FontStyles.Italic : FontStyles.Normal);
            obj.SetValue(Control.FontStretchProperty, m_stretch);
        }
    }
}
