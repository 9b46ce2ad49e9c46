/*
 * Keeps one shared instance that initialises the batch server client with the server and queue
 * names from user settings when the batch action manager setting is on, and stores the message of
 * a BSClientException; init and resetinit clear the stored message, and resetinit also
 * deinitialises the client.
 */
using Quadato.DorvaLix.Base;
using Quadato.BatchServer;
using Quadato.BatchServer.Client;

namespace Quadato.IxmeZo.BSClientGui
{
  /// <summary>
  /// Connects the batch server client to the server and queue of the user settings and keeps the error of the last attempt.
  /// </summary>
  public class BSConcreteClient
  {
    static readonly BSConcreteClient m_Instance = new BSConcreteClient();
    string m_strInitError = string.Empty;

    public static BSConcreteClient getInstance()
    {
      return m_Instance;
    }

    public void init()
    {
      m_strInitError = string.Empty;
      Settings settings = new Settings();
      // When the setting is off, the client is not initialised and the error stays empty.
      if (settings.GetBoolSetting("USER.AF.BatchActionManager.Active", 0))
      {
        try
        {
          BSClient.Instance.Init(settings.GetStringSetting("USER.Quadato@BSClientLog.Servername", 0), settings.GetStringSetting("USER.Quadato@BSClientLog.Queuename", 0));
        }
        catch (BSClientException ex)
        {
          // Only BSClientException is caught here; any other exception reaches the caller of init.
          m_strInitError = ex.Message;
        }
      }
    }

    public string getinitError()
    {
      return m_strInitError;
    }

    public void resetinit()
    {
      BSClient.Instance.Deinit();
      m_strInitError = string.Empty;
    }

    public bool CalcVersionMatches(string strServerVersion)
    {
      // The strings must match exactly, so two different spellings of the same version count as a
      // mismatch.
      return strServerVersion == GetType().Assembly.GetName().Version.ToString();
    }
  }
}
