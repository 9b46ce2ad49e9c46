/*
 * Lets several dictionaries that name the same Source share one loaded copy, keyed by the URI's
 * string form in a static table that lasts for the whole process.
 */
using System.Collections.Generic;
using System.Windows;

namespace Quadato.ObsaDex.WPF.ThemingManager
{
  public class SharedResourceDictionary : ResourceDictionary
  {
    private System.Uri m_sourceUri;

    public static Dictionary<string, ResourceDictionary> SharedDictionaries
    {
      get
      {
        return (m_sharedDictionaries);
      }
    }

    public new System.Uri Source
    {
      get
      {
        return (this.m_sourceUri);
      }
      set
      {
        // The first dictionary set to a URI loads it and registers itself, and later ones merge
        // that instance instead of loading again. A null value throws at ToString, and two
        // spellings of one resource count as different keys.
        this.m_sourceUri = value;
        string strSource = value.ToString();

        if (!m_sharedDictionaries.ContainsKey(strSource))
        {
          base.Source = value;
          m_sharedDictionaries.Add(strSource, this);
        }
        else
        {
          this.MergedDictionaries.Add(m_sharedDictionaries[strSource] as ResourceDictionary);
        }
      }
    }


    private static Dictionary<string, ResourceDictionary> m_sharedDictionaries = new Dictionary<string, ResourceDictionary>();
  }
}
