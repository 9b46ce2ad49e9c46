/*
 * Event payload carrying the target insertion mode and two offsets.
 */
using System;

namespace AltaLio.Schematic.Generator;

public class InsertionModeEventArgs : System.EventArgs
{
  public Mode InsertionMode { get; set; }
  public double DeltaX { get; set; }
  public double DeltaY { get; set; }
}
