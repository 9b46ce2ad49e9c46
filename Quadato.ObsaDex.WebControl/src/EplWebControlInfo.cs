namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Object bound to page script as "eplWebControlInfo"; page script reads nothing from it yet.
    /// </summary>
    public class EplWebControlInfo
    {
    }
}
