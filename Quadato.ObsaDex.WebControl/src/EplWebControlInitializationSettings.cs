namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Custom CEF settings for EplWebControlInitializer.Initialize.
    /// </summary>
    public class EplWebControlInitializationSettings : CefSharp.CefSettings
    {
        public EplWebControlInitializationSettings()
        {
        }
    }
}
