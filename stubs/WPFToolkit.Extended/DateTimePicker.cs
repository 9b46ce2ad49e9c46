// Stand-in for WPFToolkit.Extended's DateTimePicker (package not served): a text box whose text edits the
// nullable date-time Value (two-way by default), shown in the current culture.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
  public class DateTimePicker : TextBox
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public DateTime? Value
    {
      get { return (DateTime?)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      DateTimePicker picker = (DateTimePicker)d;
      string text = picker.Value.HasValue ? picker.Value.Value.ToString() : "";
      if (picker.Text != text)
        picker.Text = text;
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);
      DateTime value;
      if (Text.Length == 0)
        Value = null;
      else if (DateTime.TryParse(Text, out value))
        Value = value;
    }
  }
}
