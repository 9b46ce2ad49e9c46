// Host stand-in: the host's GUI namespace (part 013 imports it and uses none of its types; not the real platform).
namespace Quadato.DorvaLix.Gui
{
    internal static class GuiNamespace
    {
    }
}
