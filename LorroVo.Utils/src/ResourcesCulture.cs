/*
 * Sets the resource culture from the GUI language, turning a form like de_DE into the de-DE that
 * CultureInfo accepts.
 */
using System.Globalization;
using Quadato.DorvaLix.Base;
using LorroVo.Utils.Properties;

namespace LorroVo.Utils
{
	public static class ResourcesCulture
	{
		private static string GetGuiLanguage()
		{
			return new Languages().GuiLanguage.GetString().Replace("_", "-");
		}

		public static void UseGuiLanguage()
		{
			Resources.Culture = new CultureInfo(GetGuiLanguage());
		}
	}
}
