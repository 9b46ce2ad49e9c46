using Quadato.DorvaLix.ApplicationFramework;
using Quadato.ObsaDex.WPF;

namespace Quadato.IxmeZo.CPMSWebView
{
    partial class CPMSPartSelectionAction
    {
        /// <summary>Opens the parts-management page in the modal dialog with the caller's context (its "Separator" kept);
        /// the page's selection (p8callback.Select) fills that context.</summary>
        public bool Execute(ActionCallingContext ctx)
        {
            ctx.AddParameter("DialogName", "ECPMSWebViewModal");
            ctx.AddParameter("Link", CPMSWebViewManager.Instance.GetCpmsFrontendUrl());
            return new DialogManager().DoModal(ctx);
        }
    }
}
