// Host stand-in: the settings read by storage type (part 009; not the real platform).
namespace Quadato.DorvaLix.Base
{
    public partial class Settings
    {
        public bool GetBoolSetting(string strName, StorageType storage)
        {
            return GetBoolSetting(strName, 0);
        }
    }
}
