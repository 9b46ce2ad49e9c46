/*
 * An internal class with no members, so it holds no data and has no behavior.
 */
namespace AltaLio
{
    class MountingRailDataParser
    {



    }
}
