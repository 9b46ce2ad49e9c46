/*
 * Immutable holder for the measuring unit, which CalculateInsertionPoint uses to scale inch
 * values, and a ladder string.
 */
namespace AltaLio.Schematic.Generator
{
    class InsertMacroInstructionSettings
    {
        public MeasuringUnit Unit { get; private set; }
        public string Ladder { get; private set; }

        public InsertMacroInstructionSettings(MeasuringUnit unit, string ladder)
        {
            Unit = unit;
            Ladder = ladder;
        }
    }
}
