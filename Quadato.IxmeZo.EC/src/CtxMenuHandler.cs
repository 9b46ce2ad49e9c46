/*
 * Suppresses the browser's context menu. Every item is removed before display, and custom commands
 * and menu running are left unhandled by returning false, so the empty model shows nothing.
 */
using CefSharp;

namespace Quadato.IxmeZo.EC
{
    public class CtxMenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(
             IWebBrowser browserControl,
             IBrowser browser,
             IFrame frame,
             IContextMenuParams parameters,
             IMenuModel model)
        {
            // Clearing the model is what hides the menu; the other members keep the default
            // handling.
            model.Clear();
        }

        public bool OnContextMenuCommand(
         IWebBrowser browserControl,
         IBrowser browser,
         IFrame frame,
         IContextMenuParams parameters,
         CefMenuCommand commandId,
         CefEventFlags eventFlags)
        {
            return false;
        }

        public void OnContextMenuDismissed(
         IWebBrowser browserControl,
         IBrowser browser,
         IFrame frame)
        {
            
        }

        public bool RunContextMenu(
        IWebBrowser browserControl,
        IBrowser browser,
        IFrame frame,
        IContextMenuParams parameters,
        IMenuModel model,
        IRunContextMenuCallback callback)
        {
            return false;
        }
    }
}
