/*
 * Computes where each macro goes from the active insertion mode. Horizontal and vertical modes
 * chain macros along one axis with a gap, absolute mode asks an XY evaluator for a top-left from
 * the previous rectangle, and overlay modes offset from the last reference point; an enabled
 * sequencer bypasses all of these. Mode changes arrive through the start and restore handlers,
 * while page-structure and ladder events reset the chain unless a mode has just started. Raster
 * scaling and the ladder shift are applied in separate calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel.MasterData;

namespace AltaLio.Schematic.Generator;

public class InsertionPointCalculator
{
  /// <summary>
  /// Optional; messages are reported only when one is supplied.
  /// </summary>
  private readonly IGenerationInfoManager _generationInfoManager;
  private Mode _mode;
  /// <summary>
  /// Gaps for the chaining modes; absolute mode overwrites them with its last computed position.
  /// </summary>
  private double _dX;
  private double _dY;
  /// <summary>
  /// Scale used in UpdatePointOfRasterAndTargetPageGrid: 1.0, except in absolute mode, where it
  /// takes the start event's DeltaX.
  /// </summary>
  private double _dRaster;
  private double _dOverlayOffset;
  private double _previousX;
  private double _previousY;
  /// <summary>
  /// Set when a non-Insert mode starts, so the first structure or ladder event after it does not
  /// wipe the new state.
  /// </summary>
  private bool _modeJustStarted;
  private bool _firstMacroOnPage = true;
  /// <summary>
  /// Last absolute placement, used as the previous macro for the XY evaluator and as the size in
  /// absolute overlays.
  /// </summary>
  private EecRectangle _lastInsertedMacroRectangle;
  private Dictionary<string, string> _xyModeVariables;
  /// <summary>
  /// Reference point of the last macro placed in a non-overlay mode; every overlay offsets from it.
  /// </summary>
  private Point _lastInsertedReferencePoint;
  /// <summary>
  /// Any value other than None routes CalculatePosition to the sequencer until KeepDataForSequencer
  /// resets it.
  /// </summary>
  private SequencerDirections _sequencerDirection;

  private readonly SequencerInsertionPointCalculator _sequencerInsertionPointCalculator = new SequencerInsertionPointCalculator();

  public InsertionPointCalculator(IGenerationInfoManager generationInfoManager = null)
  {
    _generationInfoManager = generationInfoManager;
    StartDefaultMode();
  }

  /// <summary>
  /// A sequencer cannot combine with a chaining mode: outside Insert, a collision message is logged
  /// and the default mode is restored before the direction is stored.
  /// </summary>
  public void EnableSequencer(SequencerDirections direction, double offset)
  {
    if (_mode != Mode.Insert)
    {
      _generationInfoManager?.AddMessage(APIError.INSERTION_TYPE_COLLISION, Array.Empty<string>());
      StartDefaultMode();
    }
    _sequencerDirection = direction;
    _sequencerInsertionPointCalculator.Direction = direction;
    _sequencerInsertionPointCalculator.Offset = offset;
  }

  /// <summary>
  /// Resets every piece of chaining state for a fresh mode.
  /// </summary>
  private void StartMode(Mode insertionMode, double dX, double dY)
  {
    _mode = insertionMode;
    _dX = dX;
    _dY = dY;
    _dRaster = 1.0;
    if (insertionMode == Mode.Absolute)
      _dRaster = dX;
    _previousX = _previousY = 0;
    _firstMacroOnPage = true;
    // Insert has nothing to protect, so only other modes set the guard.
    _modeJustStarted = true;
    if (insertionMode == Mode.Insert)
      _modeJustStarted = false;
    _lastInsertedMacroRectangle = new EecRectangle(0, 0, 0, 0);
    _xyModeVariables = new Dictionary<string, string>();
  }

  /// <summary>
  /// Switches only the mode and keeps gaps, coordinates and rectangle, so returning from an overlay
  /// continues the parent's chain.
  /// </summary>
  public void RestartMode(Mode insertionMode)
  {
    _mode = insertionMode;
  }

  /// <summary>
  /// Restarts only the chain; mode, gaps and raster stay.
  /// </summary>
  private void StartNewLadder()
  {
    _previousX = _previousY = 0;
    _firstMacroOnPage = true;
    _lastInsertedMacroRectangle = new EecRectangle(0, 0, 0, 0);
  }

  private void StartDefaultMode()
  {
    StartMode(Mode.Insert, 0, 0);
  }

  /// <summary>
  /// Leaves the parent's chain untouched and stores only the overlay offset.
  /// </summary>
  private void StartOverlayMode(Mode insertionMode, double dOverlayOffset)
  {
    _mode = insertionMode;
    _dOverlayOffset = dOverlayOffset;
  }

  public Mode InsertionMode
  {
    get { return _mode; }
  }

  /// <summary>
  /// True only for absolute mode started with a DeltaX other than 1.
  /// </summary>
  public bool IsRasterDefined
  {
    get { return _mode == Mode.Absolute && _dRaster != 1.0; }
  }

  internal LadderAssistance Ladder
  {
    private get;
    set;
  }

  /// <summary>
  /// StartMode replaces these with an empty dictionary, so this must follow a mode start.
  /// </summary>
  public void SetXYModeVariables(Dictionary<string, string> xyModeVariables)
  {
    _xyModeVariables = xyModeVariables;
  }

  public Point CalculatePosition(Point location, Point referencePoint, Point size)
  {
    Point position = _sequencerDirection == SequencerDirections.None ? CalculatePositionWithMode(location, referencePoint, size) : _sequencerInsertionPointCalculator.CalculateInsertPositionWithSequencer(location, size);
    // Absolute placements store the macro's true location for a later sequencer. Example: position
    // (10,20), location (5,5) and reference (2,1) keep (13,24).
    if (_sequencerDirection == SequencerDirections.None)
      if (this.InsertionMode == Mode.Absolute)
        KeepDataForSequencer(new Point(position.X + (location.X - referencePoint.X), position.Y + (location.Y - referencePoint.Y)), size);
    return position;
  }

  /// <summary>
  /// Non-overlay cases record their reference point; overlay cases leave it, so successive overlays
  /// share one anchor.
  /// </summary>
  private Point CalculatePositionWithMode(Point location, Point referencePoint, Point size)
  {
    Point position = new Point();
    switch (_mode)
    {
      case Mode.Horizontal:
        position = CalculateHorizontal(location.X, size.X);
        AdjustOverlayVariables(position, referencePoint);
        break;
      case Mode.Vertical:
        position = CalculateVertical(location.Y, size.Y);
        AdjustOverlayVariables(position, referencePoint);
        break;
      case Mode.Absolute:
        position = CalculateAbsolute(location, size, _xyModeVariables);
        AdjustOverlayVariables(position, referencePoint);
        break;
      case Mode.HorizontalOverlay:
        position = CalculateHorizontalOverlay(referencePoint);
        break;
      case Mode.VerticalOverlay:
        position = CalculateVerticalOverlay(referencePoint);
        break;
      case Mode.AbsoluteOverlay:
        position = CalculateAbsoluteOverlay(referencePoint, location, size);
        break;
      case Mode.Insert:
        position = new Point(0, 0);
        AdjustOverlayVariables(position, referencePoint);
        break;
    }
    // Once a position exists, structure and ladder events may reset the mode again.
    if (_modeJustStarted)
      _modeJustStarted = false;
    return position;
  }

  /// <summary>
  /// Converts raster units to page-grid units: raster 2 and grid 4 turn X 10 into 5.
  /// </summary>
  internal void UpdatePointOfRasterAndTargetPageGrid(ref PointD insertionPoint, double pageGrid)
  {
    insertionPoint.X *= _dRaster;
    insertionPoint.Y *= _dRaster;

    insertionPoint.X /= pageGrid;
    insertionPoint.Y /= pageGrid;
  }

  /// <summary>
  /// Skipped right after a mode start; otherwise falls back to Insert and the default sequencer.
  /// </summary>
  public void OnPageStructureChangedEventHandler(object sender, EventArgs arg)
  {
    if (!_modeJustStarted)
    {
      StartDefaultMode();
      StartDefaultSequencer();
    }
  }

  /// <summary>
  /// Same guard, but keeps the mode and restarts only the chain.
  /// </summary>
  public void OnLadderChangedEventHandler(object sender, EventArgs arg)
  {
    if (!_modeJustStarted)
    {
      StartNewLadder();
      StartDefaultSequencer();
    }
  }

  /// <summary>
  /// Clears the guard, so later structure or ladder events reset state.
  /// </summary>
  public void OnInsertMacroProcessingStartedHandler(object sender, EventArgs arg)
  {
    _modeJustStarted = false;
  }

  /// <summary>
  /// Overlay modes keep the running chain; other modes restart it.
  /// </summary>
  public void OnStartInsertionModeEventHandler(object sender, InsertionModeEventArgs args)
  {
    if (InsertionModeManager.IsOverlayMode(args.InsertionMode))
    {
      StartOverlayMode(args.InsertionMode, args.DeltaX);
    }
    else
    {
      StartMode(args.InsertionMode, args.DeltaX, args.DeltaY);
    }
  }

  public void OnRestoreInsertionModeEventHandler(object sender, InsertionModeEventArgs args)
  {
    RestartMode(args.InsertionMode);
  }

  /// <summary>
  /// Ladder must be set before this call; only an X offset is added.
  /// </summary>
  internal void AdjustInsertionPointForLadder(ref PointD insertionPoint, PlotFrame plotFrame)
  {
    if (!Ladder.IsOn)
      return;
    var deltaX = Ladder.CalculateLadderOffset(plotFrame);
    insertionPoint.X += deltaX;
  }

  /// <summary>
  /// Example with gap 5: the first macro (location 0, width 20) stays at 0 and sets the next edge
  /// to 25; a second macro with location 3 and width 10 gets X 22, and the next edge becomes 40.
  /// </summary>
  private Point CalculateHorizontal(double locationX, double sizeX)
  {
    Point position = new Point();
    if (_firstMacroOnPage)
    {
      _firstMacroOnPage = false;
      _previousX = locationX + sizeX + _dX;
    }
    else
    {
      position.X = _previousX - locationX;
      _previousX = _previousX + sizeX + _dX;
    }
    return position;
  }

  /// <summary>
  /// Example with gap 5: the first macro at location 100 sets the line to 95; the next macro with
  /// location 100 and height 30 gets Y -35, and the line becomes 60.
  /// </summary>
  private Point CalculateVertical(double locationY, double sizeY)
  {
    Point position = new Point();
    if (_firstMacroOnPage)
    {
      _firstMacroOnPage = false;
      _previousY = locationY - _dY;
    }
    else
    {
      position.Y = _previousY - locationY - sizeY;
      _previousY = _previousY - sizeY - _dY;
    }
    return position;
  }

  /// <summary>
  /// The evaluator gets a copy of the last rectangle; its result becomes the new last rectangle and
  /// overwrites the gaps.
  /// </summary>
  private Point CalculateAbsolute(Point location, Point size, Dictionary<string, string> _xyModeVariables)
  {
    Point position = new Point();

    var previousMacroRectangle = new EecRectangle(_lastInsertedMacroRectangle.Left, _lastInsertedMacroRectangle.Top, _lastInsertedMacroRectangle.Width, _lastInsertedMacroRectangle.Height);

    var pe = new XyModePositionEvaluator(_xyModeVariables, previousMacroRectangle);
    position = pe.GetTopLeftPosition();

    _dX = position.X;
    _dY = position.Y;
    _previousX = _dX + size.X;
    _previousY = _dY + size.Y;
    _lastInsertedMacroRectangle = new EecRectangle(position.X, position.Y, size.X, size.Y);
    return position;
  }

  /// <summary>
  /// Evaluates the XY variables against a rectangle at the last reference point, then adds the
  /// evaluator's X and subtracts its Y from the anchor offset.
  /// </summary>
  private Point CalculateAbsoluteOverlay(Point referencePoint, Point location, Point size)
  {
    var relativeMacroPosition = new EecRectangle(_lastInsertedReferencePoint.X, _lastInsertedReferencePoint.Y, _lastInsertedMacroRectangle.Width, _lastInsertedMacroRectangle.Height);
    var pe = new XyModePositionEvaluator(_xyModeVariables, relativeMacroPosition);
    var absoluteMacroPosition = pe.GetTopLeftPosition();
    var newMacroPos = new Point(_lastInsertedReferencePoint.X - referencePoint.X, _lastInsertedReferencePoint.Y - referencePoint.Y);
    newMacroPos = new Point(newMacroPos.X + absoluteMacroPosition.X, newMacroPos.Y - absoluteMacroPosition.Y);
    return newMacroPos;
  }

  /// <summary>
  /// Aligns to the last reference point, then adds the overlay offset to X.
  /// </summary>
  private Point CalculateVerticalOverlay(Point referencePoint)
  {
    Point newMacroPos = new Point(_lastInsertedReferencePoint.X - referencePoint.X, _lastInsertedReferencePoint.Y - referencePoint.Y);
    newMacroPos.X += _dOverlayOffset;
    return newMacroPos;
  }

  /// <summary>
  /// Aligns to the last reference point, then subtracts the overlay offset from Y.
  /// </summary>
  private Point CalculateHorizontalOverlay(Point referencePoint)
  {
    Point newMacroPos = new Point(_lastInsertedReferencePoint.X - referencePoint.X, _lastInsertedReferencePoint.Y - referencePoint.Y);
    newMacroPos.Y -= _dOverlayOffset;
    return newMacroPos;
  }

  private void AdjustOverlayVariables(Point insertPosition, Point referencePoint)
  {
    _lastInsertedReferencePoint = new Point(
        insertPosition.X + referencePoint.X,
        insertPosition.Y + referencePoint.Y);
  }

  /// <summary>
  /// Turns the sequencer off after handing it the macro data, so the next call uses the mode again.
  /// </summary>
  public void KeepDataForSequencer(Point windowMacroLocation, Point windowMacroSize)
  {
    _sequencerDirection = SequencerDirections.None;
    _sequencerInsertionPointCalculator.KeepData(new Point(windowMacroLocation.X, windowMacroLocation.Y), new Point(windowMacroSize.X, windowMacroSize.Y));
  }

  private void StartDefaultSequencer()
  {
    _sequencerInsertionPointCalculator.StartDefault();
  }

  /// <summary>
  /// With None, the macro data is recorded and false is returned.
  /// </summary>
  public bool AdoptSequencer(SequencerDirections direction, double offset, Point macroLocation, Point macroSize)
  {
    var sequencerModeEnabled = false;
    if (direction != SequencerDirections.None)
    {
      EnableSequencer(direction, offset);
      sequencerModeEnabled = true;
    }
    else
      KeepDataForSequencer(macroLocation, macroSize);
    return sequencerModeEnabled;
  }
}
