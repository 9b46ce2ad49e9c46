/*
 * Tracks the current insertion mode and the last non-overlay mode it replaced, and announces each
 * change through one of two events. InsertionPointCalculator has handlers for both.
 * SelectProperDependentOverlayMode maps the current mode to its matching overlay mode.
 */
using System;

namespace AltaLio.Schematic.Generator;

public class InsertionModeManager
{
  public Mode CurrentInsertionMode { get; private set; } = Mode.Insert;
  public Mode ParentInsertionMode { get; private set; } = Mode.Insert;

  public EventHandler<InsertionModeEventArgs> StartInsertionModeEvent;
  public EventHandler<InsertionModeEventArgs> RestoreInsertionModeEvent;

  public void FireChangeModeEvent(Mode insertionMode, double offsetX, double offsetY)
  {
    // Insert during an overlay closes the overlay: the restore event carries the saved parent, and
    // the parent becomes current instead of Insert.
    if (insertionMode == Mode.Insert && IsOverlayMode(CurrentInsertionMode))
    {
      if (RestoreInsertionModeEvent != null)
      {
        RestoreInsertionModeEvent(this, new InsertionModeEventArgs { InsertionMode = ParentInsertionMode });
      }
      insertionMode = ParentInsertionMode;
    }
    else
    {
      if (StartInsertionModeEvent != null)
      {
        StartInsertionModeEvent(this, new InsertionModeEventArgs { InsertionMode = insertionMode, DeltaX = offsetX, DeltaY = offsetY });
      }
    }
    // Only non-overlay modes are saved as parent, so nested overlays still return to the original
    // base mode.
    if (!IsOverlayMode(CurrentInsertionMode))
      ParentInsertionMode = CurrentInsertionMode;
    CurrentInsertionMode = insertionMode;
  }

  public static bool IsOverlayMode(Mode mode)
  {
    return mode == Mode.HorizontalOverlay || mode == Mode.VerticalOverlay || mode == Mode.AbsoluteOverlay;
  }

  public Mode SelectProperDependentOverlayMode(Mode insertionMode)
  {
    if (CurrentInsertionMode == Mode.Horizontal)
    {
      insertionMode = Mode.HorizontalOverlay;
    }
    else if (CurrentInsertionMode == Mode.Vertical)
    {
      insertionMode = Mode.VerticalOverlay;
    }
    else if (CurrentInsertionMode == Mode.AbsoluteOverlay)
    {
      // From an absolute overlay the saved parent decides; any other parent returns the argument
      // unchanged.
      if (ParentInsertionMode == Mode.Horizontal)
      {
        insertionMode = Mode.HorizontalOverlay;
      }
      else if (ParentInsertionMode == Mode.Vertical)
      {
        insertionMode = Mode.VerticalOverlay;
      }
    }
    else
    {
      // Insert, Absolute and the other overlays return the current mode and ignore the argument.
      insertionMode = CurrentInsertionMode;
    }
    return insertionMode;
  }

}
