using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;

namespace Quadato.QuariLio.EData
{
    class EDataUpdateDownloadStateLinksAction : IEplAction
    {
        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = GetType().Name;
            Ordinal = 20;
            return true;
        }
    }
}
