/*
 * Tracks the current ladder as text and turns it into an offset by summing the plot frame's ladder
 * sizes for every ladder before it. CacheLadder stores a new non-empty value and raises
 * LadderChangedEvent only when the value differs from the cached one. The cache starts at "-1",
 * and IsOn is true only when a ladder column name was supplied.
 */
using System;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.MasterData;

namespace AltaLio.Schematic.Generator
{
    class LadderAssistance
    {
        private string _ladderColumnName;
        private string _lastLadder;
        private const int FrameLadderSizesPropertyNumber = 12102;
        public EventHandler LadderChangedEvent;
        IGenerationInfoManager _generationInfoManager;
        public bool IsOn
        {
            get
            {
                return !string.IsNullOrEmpty(_ladderColumnName);
                }
        }

        /// <summary>
        /// Parsed from the cached string on every read; the initial "-1" gives -1.
        /// </summary>
        private int LadderNumber
        {
            get
            {
                return Convert.ToInt32(_lastLadder);
            }
        }

        /// <summary>
        /// Null or empty input is ignored, and repeating the current value raises no event.
        /// </summary>
        public void CacheLadder(string ladderNumber)
        {
            if (!string.IsNullOrEmpty(ladderNumber) &&
                !_lastLadder.Equals(ladderNumber))
            {
                _lastLadder = ladderNumber;
                OnLadderChanged();
            }
        }

        private void OnLadderChanged()
        {
            if (LadderChangedEvent != null)
            {
                LadderChangedEvent(this, EventArgs.Empty);
            }
        }

        public LadderAssistance(string ladderColumnName, IGenerationInfoManager generationInfoManager)
        {
            _ladderColumnName = ladderColumnName;
            _lastLadder = "-1";
            _generationInfoManager = generationInfoManager;
        }

        /// <summary>
        /// Sums the sizes of ladders 1 through LadderNumber - 1, e.g. ladder 3 adds sizes 1 and 2,
        /// while ladder 1 or the initial -1 gives 0. A null frame, a missing property or an empty
        /// entry logs a ladder-not-found message and returns the sum reached so far.
        /// </summary>
        internal double CalculateLadderOffset(PlotFrame oPageFrame)
        {
            double offset = 0;
            for (int i = 1; i < LadderNumber; i++)
            {
                if (oPageFrame != null &&
                    oPageFrame.Properties.Exists(FrameLadderSizesPropertyNumber)
                    && !oPageFrame.Properties.get_Property(FrameLadderSizesPropertyNumber, i).IsEmpty)
                {
                    offset = offset + (double) oPageFrame.Properties.get_Property(FrameLadderSizesPropertyNumber, i);
                }
                else
                {
                    string frameName = oPageFrame != null ? oPageFrame.Name : string.Empty;
                    _generationInfoManager.AddMessage(APIError.WM_LADDER_NOT_FOUND, new []{frameName, _lastLadder});
                    break;
                }
            }
            return offset;
        }


        /// <summary>
        /// Later ladder-not-found messages go to the new manager.
        /// </summary>
        public void ResetInfoManager(IGenerationInfoManager generationInfoManager)
        {
            _generationInfoManager = generationInfoManager;
        }
    }
}
