// Host stand-in: the host's product variant (not the real platform).
namespace Quadato.DorvaLix.System
{
    public partial class EplApplication
    {
        /// <summary>The product variant; the setting STATION.SYSTEM.Variant, else empty.</summary>
        public string Variant
        {
            get { return new Quadato.DorvaLix.Base.Settings().GetStringSetting("STATION.SYSTEM.Variant", 0); }
        }
    }
}
