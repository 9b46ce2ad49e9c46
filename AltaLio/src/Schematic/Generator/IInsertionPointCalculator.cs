/*
 * Declares the insertion modes and sequencing directions used for macro placement, and the
 * contract for an insertion point calculator. The calculator computes positions, snaps points to
 * the raster and page grid, adjusts them for a ladder, and reacts to page structure, ladder, macro
 * insertion and insertion mode events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel.MasterData;
using AltaLio.ProjectStructure;

namespace AltaLio.Schematic.Generator
{
    public enum Mode
    {
        Horizontal, Vertical, Absolute, Insert, Add, Delete, HorizontalOverlay, VerticalOverlay, AbsoluteOverlay
    }

    public enum SequencerDirections
    {
        None, Right, Left, Top, Bottom
    }

    public interface IInsertionPointCalculator
    {
        Mode InsertionMode { get; }
        void SetXYModeVariables (Dictionary<string, string> xyModeVariables);
        Point CalculatePosition(Point location, Point referencePoint, Point size);
        /// <summary>
        /// Both adjust methods take the point by ref and change it in place instead of returning a
        /// new one.
        /// </summary>
        void UpdatePointOfRasterAndTargetPageGrid(ref PointD insertionPoint, double pageGrid);
        void OnPageStructureChangedEventHandler(object sender, EventArgs arg);
        void OnLadderChangedEventHandler(object sender, EventArgs arg);
        void OnInsertMacroProcessingStartedHandler(object sender, EventArgs arg);
        void OnStartInsertionModeEventHandler(object sender, InsertionModeEventArgs args);
        void OnRestoreInsertionModeEventHandler(object sender, InsertionModeEventArgs args);
        void AdjustInsertionPointForLadder(ref PointD insertionPoint, PlotFrame plotFrame);
    }

    interface ITypicalInstructionProcessor
    {
        void Process();
        string ActionText();
    }

}
