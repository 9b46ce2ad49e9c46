/*
 * Event data with a settable Cancelled flag that starts false.
 */
using System;

namespace AltaLio
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs()
        {
            Cancelled = false;
        }

        public bool Cancelled { get; set; }
    }
}
