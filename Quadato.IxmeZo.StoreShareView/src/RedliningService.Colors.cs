using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.IxmeZo.ECloudSolutionsView;

namespace Quadato.IxmeZo.StoreShareView
{
    /// <summary>
    /// Klasse zum Verwalten der Markups für den C# Webview2
    /// </summary>
    internal partial class RedliningService
    {
        private static object lockObject = new object();
        private static string currentProjectName = string.Empty;

        /// <summary>
        /// Setzt Farbe und Linienbreite des Stifts anhand des Redlining-Objekts.<br/>
        /// Ist ein Maßstab größer 0 angegeben, wird die Linienbreite durch diesen geteilt.
        /// </summary>
        /// <param name="pen"></param>
        /// <param name="rlObject"></param>
        /// <param name="dScale"></param>
        private void SetColorAndLineWidth(Pen pen, dynamic rlObject, double dScale)
        {
            dynamic color = rlObject.color;

            if (color == null)
            {
                color = rlObject.lineColor;
            }
            pen.ColorId = getColorId((string)color);

            if (dScale > 0)
            {
                pen.Width = (double)rlObject.lineWidth / dScale;
            }
            else
            {
                pen.Width = (double)rlObject.lineWidth;
            }
        }

        private short getColorId(string color)
        {
            short colorId = 0;

            if (color == "red") { colorId = 1; }
            else if (color == "yellow") { colorId = 2; }
            else if (color == "green") { colorId = 3; }
            else if (color == "cyan") { colorId = 4; }
            else if (color == "blue") { colorId = 5; }
            else if (color == "magenta") { colorId = 6; }
            else if (color == "white") { colorId = 7; }
            else if (color == "darkgray") { colorId = 252; }
            else if (color == "gray") { colorId = 253; }

            return colorId;
        }

    }
}
