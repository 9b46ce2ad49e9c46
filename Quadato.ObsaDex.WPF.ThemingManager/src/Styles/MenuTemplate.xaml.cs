/*
 * Code-behind for a resource dictionary that, once its XAML is loaded, extends two of its styles
 * to the internal context menu and menu item types that WPF uses for text editing controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quadato.ObsaDex.WPF.ThemingManager.Styles
{
  /// <summary>
  /// Interaction logic for MenuTemplate.xaml
  /// </summary>
  public partial class MenuTemplate : ResourceDictionary
  {
    public MenuTemplate()
    {
	  InitializeComponent();
	  // Must run after InitializeComponent, because it reads styles that the XAML defines.
	  StyleDefaultContextMenu();
	}
	private void StyleDefaultContextMenu()
	{
	  System.Reflection.Assembly presentationFramework = typeof(Application).Assembly;

	  Style contextMenuStyle = this["Custom.ContextMenuStyle"] as Style;
	  if (contextMenuStyle != null)
	  {
	    // These nested types are not public, so they are looked up by name in the assembly that
	    // holds Application; a null result, or a missing custom style, simply skips the step.
	    System.Type toolBarType = System.Type.GetType("System.Windows.Documents.TextEditorContextMenu+EditorContextMenu, " + presentationFramework);
		if (toolBarType != null)
	    {
		  // Keyed by type, the new style works as an implicit style based on the custom one;
		  // implicit styles match only the exact type, so a style keyed by a base type would not
		  // reach it.
		  this.Add(toolBarType, new Style(toolBarType, contextMenuStyle));
		}
	  }


	  Style contextMenuItemStyle = this["Custom.MenuItemStyle"] as Style;
	  if (contextMenuItemStyle != null)
    {
	    System.Type menuType = System.Type.GetType("System.Windows.Documents.TextEditorContextMenu+EditorMenuItem, " + presentationFramework);
		  if (menuType != null)
	    {
          this.Add(menuType, new Style(menuType, contextMenuItemStyle));
	    }
    }
	}
  }
}
