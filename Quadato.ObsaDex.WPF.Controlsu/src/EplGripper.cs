using System.Windows.Controls.Primitives;

namespace Quadato.ObsaDex.WPF.Controls
{
    /// <summary>
    /// Resize grip in the corner of a dialog.
    /// </summary>
    public class EplGripper : ResizeGrip
    {
    }
}
