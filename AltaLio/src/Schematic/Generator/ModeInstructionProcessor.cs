/*
 * Turns a bracketed mode instruction into an insertion mode with X and Y deltas and passes them to
 * the shared InsertionModeManager. Process tries a series of case-insensitive patterns in a fixed
 * order, and the first match decides; later patterns are not tried. The overlay branches read the
 * manager's current mode, so their result depends on earlier instructions. ActionText only formats
 * the raw text for display.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AltaLio.Schematic.Generator
{
    public class ModeInstructionProcessor : ITypicalInstructionProcessor
    {
        private readonly string _modeInstruction;
        /// <summary>
        /// Shared mode state: read by the overlay branches and notified once at the end of Process.
        /// </summary>
        private InsertionModeManager _insertionModeManager;

        /// <param name="modeInstruction">String like [X/Y], [X=x], [Y=y]</param>
        public ModeInstructionProcessor(string modeInstruction, InsertionModeManager insertionModeManager)
        {
            _modeInstruction = modeInstruction;
            _insertionModeManager = insertionModeManager;
        }

        /// <summary>
        /// Action text for macro
        /// </summary>
        public string ActionText()
        {
            return string.Format(ResourcesUtilities.Strings.IDS_EECONE_ACTION_TEXT_MODE, _modeInstruction);
        }

        /// <summary>
        /// Processes the mode
        /// </summary>
        public void Process()
        {
            double deltaX = 0.0;
            double deltaY = 0.0;

            // Insert is the fallback: unmatched text and "[]" both end with Insert and zero
            // deltas.
            Mode mode = Mode.Insert;

            //for _modeInstruction=="[X/Y = x]"
            var regexX = new Regex(@"\[X/Y *(= *(\d+[.]?\d*))?.*\]", RegexOptions.IgnoreCase);
            //for _modeInstruction=="[X = x]"
            var regexShiftX = new Regex(@"\[(X) *(= *(-?\d+))?.*\]", RegexOptions.IgnoreCase);
            //for _modeInstruction=="[Y = x]"
            var regexShiftY = new Regex(@"\[(Y) *(= *(-?\d+))?.*\]", RegexOptions.IgnoreCase);
            //for _modeInstruction=="[O = x]"
            var regexOverWrite = new Regex(@"\[(O)\s*(=\s*(-?\d+[.]?\d*))?\]", RegexOptions.IgnoreCase);
            //for _modeInstruction=="[O=X/Y]"
            var regexOverlayXY = new Regex(@"\[(O\s*=\s*X\/Y)\s*\]", RegexOptions.IgnoreCase);

            //for _modeInstruction=="[+]"
            var regexAdd = new Regex(@"\[\+ *\]", RegexOptions.IgnoreCase);
            //for _modeInstruction=="[-]"
            var regexDelete = new Regex(@"\[- *\]", RegexOptions.IgnoreCase);
            
            // Must be tested first, since "[X/Y]" also matches the [X...] shift pattern.
            // "[X/Y=2.5]" gives Absolute with both deltas 2.5; "[X/Y]" keeps 1.0 for both.
            if (regexX.IsMatch(_modeInstruction))
            {	// vector instuction
                deltaX = 1.0;
                deltaY = 1.0;

                GroupCollection parsedGroups = regexX.Match(_modeInstruction).Groups;
                if (parsedGroups.Count == 3)
                {
                    mode = Mode.Absolute;
                    double vtemp;
                    if (IsFactorSet(parsedGroups, out vtemp))
                    {
                        deltaX = vtemp;
                        deltaY = vtemp;
                    }
                }
            }
            else if (regexShiftX.IsMatch(_modeInstruction))
            {	// shift Left or right instruction?
                // "[X=-5]" gives Horizontal, deltaX -5, deltaY 0. Group 3 holds only a sign and
                // digits, so "[X=2.5]" yields deltaX 2.
                GroupCollection parsedGroups = regexShiftX.Match(_modeInstruction).Groups;
                if (parsedGroups.Count == 4)
                {
                    mode = Mode.Horizontal;
                    double vtemp;
                    if (IsSetOffset(parsedGroups, out vtemp))
                    {
                        deltaX = vtemp;
                    }
                }

            }
            else if (regexShiftY.IsMatch(_modeInstruction))
            {	// shift Up or down instuction
                GroupCollection parsedGroups = regexShiftY.Match(_modeInstruction).Groups;
                if (parsedGroups.Count == 4)
                {
                    // Mirrors the X shift but sets only deltaY: "[Y=3]" gives Vertical, deltaY 3,
                    // deltaX 0.
                    mode = Mode.Vertical;
                    double vtemp;
                    if (IsSetOffset(parsedGroups, out vtemp))
                    {
                        deltaY = vtemp;
                    }
                }
            }
            else if (regexOverWrite.IsMatch(_modeInstruction))
            {	// overwrite instuction, vertical or horizontal?
                double value = 0;
                GroupCollection parsedGroups = regexOverWrite.Match(_modeInstruction).Groups;
                if (parsedGroups.Count == 4)
                {
                    double vtemp;
                    if (IsSetOffset(parsedGroups, out vtemp))
                    {
                        value = vtemp;
                    }
                }

                // mode is still Insert here, so the manager chooses the overlay variant from its
                // own state. The offset, 0 when absent, goes to both deltas: "[O=4]" gives 4 and
                // 4.
                mode = _insertionModeManager.SelectProperDependentOverlayMode(mode);
                deltaX = deltaY = value;
            }
            else if (regexOverlayXY.IsMatch(_modeInstruction))
            {	// overwrite instuction with automatic mode
                // A current mode of Insert, Vertical, HorizontalOverlay, VerticalOverlay or
                // AbsoluteOverlay gives AbsoluteOverlay; any other leaves Insert. Deltas stay 0
                // either way.
                if (_insertionModeManager.CurrentInsertionMode == Mode.Insert
                    || _insertionModeManager.CurrentInsertionMode == Mode.Vertical
                    || _insertionModeManager.CurrentInsertionMode == Mode.HorizontalOverlay
                    || _insertionModeManager.CurrentInsertionMode == Mode.VerticalOverlay)
                {
                    mode = Mode.AbsoluteOverlay;
                }

                if (_insertionModeManager.CurrentInsertionMode == Mode.AbsoluteOverlay)
                {
                    mode = Mode.AbsoluteOverlay;
                }

            }
            else if (regexAdd.IsMatch(_modeInstruction))
            {	// adding mode
                mode = Mode.Add;
            }
            else if (regexDelete.IsMatch(_modeInstruction))
            {	// delete mode
                mode = Mode.Delete;
            }
            else if (string.IsNullOrEmpty(_modeInstruction) || _modeInstruction.Equals("[]"))
            {
                mode = Mode.Insert;
            }

            // Reached for every instruction, matched or not, so the manager is told of a mode on
            // each call.
            _insertionModeManager.FireChangeModeEvent(mode, deltaX, deltaY);
        }

        /// <summary>
        /// Reads group 2, the number after '=' in the vector pattern; the caller uses deltaTmp only
        /// when this returns true. Invariant culture keeps '.' as the decimal separator in every
        /// locale.
        /// </summary>
        private bool IsFactorSet(GroupCollection parsedGroups, out double deltaTmp)
        {
            deltaTmp = 1.0;
            bool result = (parsedGroups[2].Success && double.TryParse(parsedGroups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out deltaTmp));
            return result;
        }

        /// <summary>
        /// Like IsFactorSet but reads group 3 of the shift and overwrite patterns, with 0 as the
        /// neutral offset.
        /// </summary>
        private bool IsSetOffset(GroupCollection parsedGroups, out double deltaTmp)
        {
            deltaTmp = 0.0;
            bool result = (parsedGroups[3].Success && double.TryParse(parsedGroups[3].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out deltaTmp));
            return result;
        }
    }
}
