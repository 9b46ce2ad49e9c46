namespace AltaLio
{
    class MountingRailDataParser
    {



    }
}
