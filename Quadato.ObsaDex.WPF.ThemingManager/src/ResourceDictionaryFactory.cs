/*
 * Builds resource dictionaries for four XAML files under Styles in this assembly, and the methods
 * differ only in the file name. Each call returns a new ResourceDictionary whose Source is a pack
 * URI, so the XAML is loaded again on every call and callers never share an instance.
 */
using System.Reflection;
using System.Windows;

namespace Quadato.ObsaDex.WPF.ThemingManager
{
  public class ResourceDictionaryFactory
  {
    public static ResourceDictionary CreateCustomBrushesDictionary()
    {
      string Name = Assembly.GetExecutingAssembly().GetName().Name;
      return (new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/" + Name + ";component/Styles/CustomBrushes.xaml", System.UriKind.RelativeOrAbsolute) });
    }

    public static ResourceDictionary CreateDefaultBrushesDictionary()
    {
      string Name = Assembly.GetExecutingAssembly().GetName().Name;
      return (new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/" + Name + ";component/Styles/DefaultBrushes.xaml", System.UriKind.RelativeOrAbsolute) });
    }

    public static ResourceDictionary CreateThemedControlsDictionary()
    {
      string Name = Assembly.GetExecutingAssembly().GetName().Name;
      return (new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/" + Name + ";component/Styles/ThemedControls.xaml", System.UriKind.RelativeOrAbsolute) });
    }

    public static ResourceDictionary CreateCustomColorsDictionary()
    {
      string Name = Assembly.GetExecutingAssembly().GetName().Name;
      return (new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/" + Name + ";component/Styles/CustomColors.xaml", System.UriKind.RelativeOrAbsolute) });
    }
  }
}
