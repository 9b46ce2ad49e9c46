/*
 * Chains items one after another by returning, for each item, the shift from its own location that
 * puts it next to the previous item in Direction, with a gap of Offset. The first call after
 * StartDefault only records the item's location as the anchor and returns a zero shift. KeepData
 * instead seeds the anchor from a given rectangle. _prevLoc and _prevSize carry the running
 * position between calls, so items must be passed in placement order.
 */
using System.Windows;

namespace AltaLio.Schematic.Generator
{
    public class SequencerInsertionPointCalculator
    {
        private Point _prevSize;
        private Point _prevLoc;
        public SequencerDirections Direction { get; set; }
        public double Offset { get; set; }
        private bool _sequenceStarted = false;

        public SequencerInsertionPointCalculator()
        {
        }

        /// <summary>
        /// Returns a displacement, not a position, and the caller adds it to location. With
        /// Direction None the shift stays zero and only the stored size changes.
        /// </summary>
        public Point CalculateInsertPositionWithSequencer(Point location, Point size)
        {
            Point insert = new Point();
            if (_sequenceStarted)
            {
                switch (Direction)
                {
                    case SequencerDirections.Right:
                        {
                            insert = CalculateRightSequence(location);
                            break;
                        }
                    case SequencerDirections.Left:
                        {
                            insert = CalculateLeftSequence(location, size);
                            break;
                        }
                    case SequencerDirections.Top:
                        {
                            insert = CalculateTopSequence(location);
                            break;
                        }
                    case SequencerDirections.Bottom:
                        {
                            insert = CalculateBottomSequence(location, size);
                            break;
                        }
                }
            }
            else
            {
                _sequenceStarted = true;
                _prevLoc = location;
            }

            _prevSize = size;
            return insert;
        }

        private Point CalculateBottomSequence(Point location, Point size)
        {
            // Bottom moves toward smaller Y using the new item's own size, while Top adds the
            // previous item's size. Left and Right mirror this on X.
            Point insert = new Point { Y = _prevLoc.Y - Offset - location.Y - size.Y };
            _prevLoc.X = (location.X);
            _prevLoc.Y -= Offset + size.Y;
            return insert;
        }

        private Point CalculateTopSequence(Point location)
        {
            Point insert = new Point { Y = _prevLoc.Y + Offset + _prevSize.Y - location.Y };
            _prevLoc.X = location.X;
            _prevLoc.Y += Offset + _prevSize.Y;
            return insert;
        }

        private Point CalculateLeftSequence(Point location, Point size)
        {
            Point insert = new Point { X = _prevLoc.X + -Offset - location.X - size.X };
            _prevLoc.X -= Offset + size.X;
            _prevLoc.Y = location.Y;
            return insert;
        }

        private Point CalculateRightSequence(Point location)
        {
            // Example: previous X 10, previous width 50, Offset 5 and location X 100 give a shift
            // of -35. The running X becomes 65, where the shifted item now starts.
            Point insert = new Point { X = _prevLoc.X + _prevSize.X + Offset - location.X };
            _prevLoc.X += _prevSize.X + Offset;
            _prevLoc.Y = location.Y;
            return insert;
        }

        /// <summary>
        /// Marks the sequence as started, so the next call is placed against this rectangle.
        /// Direction and Offset are reset, so set them after this call.
        /// </summary>
        public void KeepData(Point windowMacroLocation, Point windowMacroSize)
        {
            _prevLoc = windowMacroLocation;
            _prevSize = windowMacroSize;
            Offset = 0.0;
            Direction = SequencerDirections.None;
            _sequenceStarted = true;
        }

        public void StartDefault()
        {
            Offset = 0.0;
            Direction = SequencerDirections.None;
            _sequenceStarted = false;
        }
    }
}
