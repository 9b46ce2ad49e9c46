/*
 * Does nothing and reports empty action text; the factory returns it when a macro file's extension
 * is not recognized.
 */
namespace AltaLio.Schematic.Generator
{
    internal class NothingToInsertInstructionProcessor : ITypicalInstructionProcessor
    {
        public void Process()
        {
            return;
        }

        public string ActionText()
        {
            return string.Empty;
        }
    }
}
