// Host stand-in: the running host application (not the real platform).
namespace Quadato.DorvaLix.System
{
    public partial class EplApplication
    {
        public enum QuietModes { None = 0, Inactive = 0, ShowNoDialogs = 1, ShowAllDialogs = 2 }

        private static QuietModes s_quietMode = QuietModes.None;

        public QuietModes QuietMode
        {
            get { return s_quietMode; }
            set { s_quietMode = value; }
        }

        /// <summary>The host's version, "major.minor.build.revision" (the stand-in's own assembly version).</summary>
        public string Version
        {
            get { return typeof(EplApplication).Assembly.GetName().Version.ToString(); }
        }
    }
}
