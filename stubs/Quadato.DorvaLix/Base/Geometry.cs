// Host stand-in: points, multi-language strings, safety points and the ISO language code's checks (not the real platform).

namespace Quadato.DorvaLix.Base
{
    public partial struct PointD
    {
        public PointD(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public partial class PointD3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public partial class MultiLangString
    {
    }

    public partial class SafetyPoint
    {
        /// <summary>True: objects are locked as they are touched (the stand-in locks nothing by hand).</summary>
        public static bool GetAutoLockingState() { return true; }
    }

    public partial class ISOCode
    {
        public enum Language { _UNDEFINED = 0 }

        public ISOCode(Language language) : this("")
        {
        }

        public bool IsValid() { return !string.IsNullOrEmpty(Code); }
    }
}
