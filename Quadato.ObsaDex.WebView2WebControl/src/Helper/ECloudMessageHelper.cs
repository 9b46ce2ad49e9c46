namespace Quadato.ObsaDex.WebView2WebControl.Helper
{
    public class ECloudMessageHelper
    {
        public static string GetNoECloudServiceMessage()
        {
            return WebControlHelper.Resources.NoECloudService;
        }

        public static void FixMessage(string strMessage, Quadato.DorvaLix.Base.MessageLevel eLevel)
        {
            WebControlHelper.FixMessage(strMessage, eLevel);
        }

        public static string GetServiceNotReachableNessage()
        {
            return WebControlHelper.Resources.ServiceNotReachable;
        }
    }
}
