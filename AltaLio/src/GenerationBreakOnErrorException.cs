/*
 * An exception with no message and no data, so it carries meaning only through its type.
 */
using System;

namespace AltaLio
{
    public class GenerationBreakOnErrorException : Exception
    {
        public GenerationBreakOnErrorException()
        {
        }
    }
}
