/*
 * Registers the action under the name CPMSPartSelectionAction with ordinal 20 and leaves its
 * action properties unchanged.
 */
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.CPMSWebView
{
    partial class CPMSPartSelectionAction : IEplAction
    {
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "CPMSPartSelectionAction";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
    }
}
