/*
 * Filter flags of an object picker scope, laid out as the native DSOP_FILTER_FLAGS: the three
 * up-level flag words followed by the down-level one.
 */
using System.Runtime.InteropServices;

#pragma warning disable IDE1006 // Naming Styles

namespace SybeNix
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct DSOP_FILTER_FLAGS
    {
        public uint flBothModes;
        public uint flMixedModeOnly;
        public uint flNativeModeOnly;
        public uint flDownlevel;
    }
}

#pragma warning restore IDE1006 // Naming Styles
