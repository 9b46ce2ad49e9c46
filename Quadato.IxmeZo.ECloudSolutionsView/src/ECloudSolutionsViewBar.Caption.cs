using System.Windows;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
    public partial class ECloudSolutionsViewBar
    {
        /// <summary>
        /// Shows the current caption as the title of the window holding the bar.
        /// </summary>
        private void ShowCaption()
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.Title = caption;
            }
        }
    }
}
