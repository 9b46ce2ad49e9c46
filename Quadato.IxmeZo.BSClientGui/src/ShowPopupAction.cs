/*
 * Provides an action named ShowPopupAction that opens an unowned popup window showing the text
 * passed in its Text parameter, and always reports success.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.IxmeZo.BSClientGui
{
    public class ShowPopupAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            string strText = "";
            oActionCallingContext.GetParameter("Text", ref strText);
            PopupWindow pw = new PopupWindow(null);
            pw.ContentText = strText;
            pw.Show();
            
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
            // just here to satisfy the interface contract
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            // Registered under this name with ordinal 20.
            Name = "ShowPopupAction";
            Ordinal = 20;
            return true;
        }
    }
}
