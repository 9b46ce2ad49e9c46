/*
 * Turns the X and Y entries of a variable map into a top-left point, where "*" places the item
 * relative to a previous macro rectangle. GetTopLeftPosition runs the resolver for each key that
 * is present. A missing or empty value leaves that coordinate at its field value, which starts at
 * 1 and is not reset between calls. A star in either entry makes a numeric Y count from the
 * previous rectangle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using AltaLio.Schematic.Generator;

namespace AltaLio.Schematic
{
    public class XyModePositionEvaluator
    {
        private double _x = 1;
        private double _y = 1;
        private readonly Dictionary<string, string> _vars;
        private readonly EecRectangle _previousMacroRectangle;
        private bool _starIsOn;

        private delegate void EvaluateVariable(string value);

        private readonly Dictionary<string, EvaluateVariable> _evalutors;

        public XyModePositionEvaluator(Dictionary<string, string> vars, EecRectangle previousMacroRectangle)
        {
            _vars = vars;
            _previousMacroRectangle = previousMacroRectangle;
            _evalutors = new Dictionary<string, EvaluateVariable>
            {
                {"X", ResolveX},
                {"Y", ResolveY}
            };
        }

        private void ResolveY(string value)
        {
            // A star Y puts the item beside the previous rectangle. With Left 10, Width 40, Right
            // 50 and Top 20, an X of 5 becomes 55 and an X of -5 becomes -35, and Y takes Top.
            if (value.Equals("*"))
            {
                if (_x >= 0)
                    _x += _previousMacroRectangle.Right;
                else
                    _x += _previousMacroRectangle.Left - _previousMacroRectangle.Width;
                _y = _previousMacroRectangle.Top;
            }
            else
            {
                if (_starIsOn)
                {
                    // Commas become dots, so "1,5" parses as 1.5 under the invariant culture.
                    var val = Convert.ToDouble(value.Replace(',', '.'), CultureInfo.InvariantCulture);
                    // With Top 20, Height 30 and Bottom 50, a Y of 10 gives 40 and a Y of -10
                    // gives 60.
                    if (val >= 0)
                        _y = _previousMacroRectangle.Bottom - val;
                    else
                        _y = _previousMacroRectangle.Top + (Math.Abs(val) + _previousMacroRectangle.Height);
                }
                else
                    _y = Convert.ToDouble(value.Replace(',', '.'), CultureInfo.InvariantCulture);
            }
        }

        private void ResolveX(string value)
        {
            if (value.Equals("*"))
            {
                _x = _previousMacroRectangle.Left;
            }
            else
                _x = Convert.ToDouble(value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public Point GetTopLeftPosition()
        {
            _starIsOn = false;
            foreach (var evaluator in _evalutors)
            {
                if (_vars.ContainsKey(evaluator.Key))
                {
                    var value = _vars[evaluator.Key];
                    if (value.Equals("*"))
                    {
                        _starIsOn = true;
                    }

                    
                    try
                    {
                        if(value.Length > 0)
                            evaluator.Value(value);
                    }
                    catch (FormatException)
                    {
                        // The rethrown exception carries the offending text as its message.
                        throw new FormatException(value);
                    }
                        
                }
            }
            var coordPoint = new Point(_x, _y);
            return coordPoint;
        }
    }
}
