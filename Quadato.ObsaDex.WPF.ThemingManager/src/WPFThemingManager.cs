/*
 * Keeps one process-wide theme state that switches registered controls between a light and a dark
 * look. The singleton fills a shared DefaultBrushes dictionary on first use. ChangeVisualTheme
 * overwrites that dictionary's entries in place, so whatever merges it picks up the new values. It
 * then repaints each registered control's background and notifies the controls that implement
 * IDialogColorSchemeChange. Controls must call RegisterControl to be repainted and
 * UnregisterControl to leave the list.
 */
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRAWTOOLS = System.Drawing;

namespace Quadato.ObsaDex.WPF.ThemingManager
{
  /// <summary>
  /// Dark is 1 and Light is 2; Undefined means no theme has been applied yet.
  /// </summary>
  public enum Theme
  {
    Undefined = -1,
    Dark = 1,
    Light,
  }

  /// <summary>
  /// When switching to Dark, these colors are written into the custom brush dictionary under
  /// matching Custom.* keys.
  /// </summary>
  public class ApplicationColors
  {
    public Color BackgroundColor;
    public Color BorderColor;
    public Color HotTrackColor;
    public Color HighlightColor;
    public Color ActiveBorderColor;
    public Color GrayTextColor;
    public Color ControlBrushColor;
    public Color ForegroundColor;
    public Color LighterBackgroundColor;
  }

  public class WPFThemingManager
  {
    public static WPFThemingManager Instance
    {
			get
			{
				// Creation is lazy, and the shared DefaultBrushes entry is filled only if nothing
				// has registered one under that key already.
				if (_instance == null)
				{
					_instance = new WPFThemingManager();
					_instance.StoreDefaultControlBrush();
					_instance.StoreDefaultBrushes();
					if (!SharedResourceDictionary.SharedDictionaries.ContainsKey(DefaultBrushesKey))
					{
						SharedResourceDictionary
									.SharedDictionaries[DefaultBrushesKey] =
									 ResourceDictionaryFactory.
									  CreateDefaultBrushesDictionary();
					}
				}
				return (_instance);
			}
		}
		public void RegisterControl(Control control)
		{
			m_activeControls.Add(control);
			AddThemeIfNotExist(control);
			UpdateControl(control);
		}
		public void UnregisterControl(Control control)
		{
			m_activeControls.Remove(control);
		}
		private void AddThemeIfNotExist(Control control)
		{
			bool fThemeExists = false;
			// The themed control styles are added unless a merged dictionary whose Source contains
			// DefaultBrushes is already there.
			foreach (ResourceDictionary resDict in control.Resources.MergedDictionaries)
			{
				if (resDict.Source != null && resDict.Source.OriginalString.Contains ("DefaultBrushes"))
				{
					fThemeExists = true;
					break;
				}
			}
			if (!fThemeExists)
			{
				control.Resources
							.MergedDictionaries
								.Add(ResourceDictionaryFactory.CreateThemedControlsDictionary());
			}
		}
    private void StoreDefaultControlBrush()
    {
			DRAWTOOLS.Color color = DRAWTOOLS.SystemColors.ButtonFace;
			// FromRgb sets alpha to 255, so the alpha of the System.Drawing color is not carried
			// over.
			m_defaultControlBackgroundBrush = new SolidColorBrush
										(Color.FromRgb(color.R,
													color.G,
													color.B)
									  );
		}
		private void StoreDefaultBrushes()
		{
			m_defaultBrushes = ResourceDictionaryFactory.CreateDefaultBrushesDictionary();
		}
		private void UpdateControl(Control control)
		{
			// Before any theme is chosen, registering a control leaves its background as it is.
			if (m_activeTheme == Theme.Undefined)
			{
				return;
			}
			if (m_activeTheme == Theme.Light)
			{
				control.Background = m_defaultControlBackgroundBrush;
			}
			else
			{
				control.Background = new SolidColorBrush((Color)ColorConverter.
															ConvertFromString("#FF242424")
														);
			}
			if (control is IDialogColorSchemeChange pThemed)
			{
				// True selects the dark scheme.
				pThemed.ChangeScheme(m_activeTheme == Theme.Light ? false : true);
			}
		}
		private void UpdateControls()
		{
			foreach (Control control in m_activeControls)
			{
				UpdateControl(control);
			}
		}
		public void ChangeVisualTheme(Theme newTheme, ApplicationColors appColors)
		{
			// Asking for the current theme again does nothing, and no repaint happens either.
			if (m_activeTheme == newTheme)
			{
				return;
			}
			// Instance ensures this entry exists, so the indexer finds it.
			ResourceDictionary defaultBrushes = SharedResourceDictionary
																.SharedDictionaries[DefaultBrushesKey];
			// Light reuses the unmodified copy that was loaded once. Dark loads a fresh
			// CustomBrushes dictionary on every switch, so colors from an earlier call do not
			// linger.
			ResourceDictionary newTheemeResDict = (newTheme == Theme.Light) 
																			? m_defaultBrushes 
																			: ResourceDictionaryFactory.
																					CreateCustomBrushesDictionary();
			// appColors is read only here, so it may be null for Light but not for Dark.
			if (newTheme == Theme.Dark)
			{
				newTheemeResDict["Custom.BackgroundColor"] = appColors.BackgroundColor;
				newTheemeResDict["Custom.BorderColor"] = appColors.BorderColor;
				newTheemeResDict["Custom.HotTrackColor"] = appColors.HotTrackColor;
				newTheemeResDict["Custom.HighlightColor"] = appColors.HighlightColor;
				newTheemeResDict["Custom.ActiveBorderColor"] = appColors.ActiveBorderColor;
				newTheemeResDict["Custom.ActiveBorderColor"] = appColors.ActiveBorderColor;
				newTheemeResDict["Custom.GrayTextColor"] = appColors.GrayTextColor;
				newTheemeResDict["Custom.ControlBrushColor"] = appColors.ControlBrushColor;
				newTheemeResDict["Custom.ForegroundColor"] = appColors.ForegroundColor;
				newTheemeResDict["Custom.LighterBackgroundColor"] = appColors.LighterBackgroundColor;
			}
			// Entries are copied into the shared dictionary rather than replacing it, so consumers
			// that merged it and use DynamicResource see the change.
			foreach (object key in newTheemeResDict.Keys)
			{
				defaultBrushes[key] = newTheemeResDict[key];
			}
			if (newTheme == Theme.Light)
			{
				// Puts the current system brushes back under these system keys in the shared
				// dictionary.
				defaultBrushes[SystemColors.WindowBrushKey] = SystemColors.WindowBrush;
				defaultBrushes[SystemColors.InactiveBorderBrushKey] = SystemColors.InactiveBorderBrush;
				defaultBrushes[SystemColors.HotTrackBrushKey] = SystemColors.HotTrackBrush;
				defaultBrushes[SystemColors.HighlightBrushKey] = SystemColors.HighlightBrush;
				defaultBrushes[SystemColors.ActiveBorderBrushKey] = SystemColors.ActiveBorderBrush;
				defaultBrushes[SystemColors.GrayTextBrushKey] = SystemColors.GrayTextBrush;
				defaultBrushes[SystemColors.ControlBrushKey] = SystemColors.ControlBrush;
				defaultBrushes[SystemColors.WindowTextBrushKey] = SystemColors.WindowTextBrush;
				defaultBrushes[SystemColors.ControlTextBrushKey] = SystemColors.ControlTextBrush;
				defaultBrushes[SystemColors.MenuTextBrushKey] = SystemColors.MenuTextBrush;
			 }
			// Set before UpdateControls, because UpdateControl reads the active theme.
			m_activeTheme = newTheme;
      UpdateControls();
    }

		private Theme m_activeTheme = Theme.Undefined;
		/// <summary>
		/// Holds strong references, so a control stays listed until UnregisterControl removes it;
		/// registering twice adds it twice, and each Remove drops one entry.
		/// </summary>
		private List<Control> m_activeControls = new List<Control>();
    private const string DefaultBrushesKey = "DefaultBrushes.xaml";
    /// <summary>
    /// A separate load of DefaultBrushes.xaml that is never written to, kept as the source of light
    /// values because the shared copy gets overwritten.
    /// </summary>
    private ResourceDictionary m_defaultBrushes = null;
    private SolidColorBrush m_defaultControlBackgroundBrush = null;
		private static WPFThemingManager _instance= null;
  }
}
