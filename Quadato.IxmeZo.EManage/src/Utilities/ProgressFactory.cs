/*
 * Creates cancelable host progress objects that differ only in the name given to Progress.
 * CreateProgress uses the enhanced one for master-data transfers.
 */
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.EManage.Utilities
{
    public static class ProgressFactory
    {
        public static Progress GenerateCancelableProgress()
        {
            var progress = new Progress("SimpleProgress");
            progress.SetAllowCancel(true);
            return progress;
        }

        public static Progress GenerateCancelableEnhancedProgress()
        {
            var progress = new Progress("EnhancedProgress");
            progress.SetAllowCancel(true);
            return progress;
        }
    }
}
