/*
 * An installed platform version ("a.b.c" and its build) and an installed language pack, as the
 * start of the program lists them for the main window.
 */
namespace eDownloadManager
{
    public class InstalledPlatform
    {
        public string m_sMainVersion;
        public uint m_uiBuild;
    }

    public class InstalledLanguage
    {
        public string m_sVersion;
        public string m_sLanguageId;
    }
}
