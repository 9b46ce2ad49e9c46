// Host stand-in (not the real platform): multi-language settings. A multi-language string is kept as the host writes
// it, "en_US@text;de_DE@Text;"; GetString(0) gives that internal form.
namespace Quadato.DorvaLix.Base
{
    public partial class SettingNode
    {
        public MultiLangString GetMultiLangStringSetting(string strName, int nIndex)
        {
            var value = new MultiLangString();
            value.SetAsString(GetStringSetting(strName, nIndex));
            return value;
        }
    }

    public partial class MultiLangString
    {
        public string InternalString { get; private set; } = "";

        public void SetAsString(string strInternal)
        {
            InternalString = strInternal ?? "";
        }

        public string GetString(int nLanguage)
        {
            return InternalString;
        }
    }
}
