/*
 * Inserts a symbol macro onto a page that the pages assistance finds or creates from the
 * instruction's page structure. In Delete mode it instead removes the page's placements that match
 * the macro's objects. For insertion, the base helpers and the calculator produce the reference
 * point, the sequencer state and the final point, and the macro is inserted with template
 * numbering. Placeholders are then filled and pruned. An empty insertion result is logged as a
 * collision but does not stop placeholder processing. When the sequencer was adopted, the
 * calculator is returned to Insert mode at the end.
 */
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.MasterData;
using Quadato.DorvaLix.HEServices;
using AltaLio.ProjectStructure;
using AltaLio.Schematic.Serializers;

namespace AltaLio.Schematic.Generator
{
    class InsertSymbolMacroInstructionProcessor : InsertMacroInstructionProcessor
    {
        private readonly InsertMacroInstructionSettings _insertMacroSettings;

        public InsertSymbolMacroInstructionProcessor(InsertMacroInstructionType insertMacroInstruction,
                                                     ProjectPagesAssistance projectPagesAssistance,
                                                     InsertionPointCalculator insertionPointCalculator,
                                                     InsertMacroInstructionSettings insertMacroSettings,
                                                     IGenerationInfoManager generationInfoManager)
            : base(insertMacroInstruction, projectPagesAssistance, generationInfoManager, insertionPointCalculator)
        {
            _insertMacroSettings = insertMacroSettings;
        }

        public override void Process()
        {
            OnInsertMacroProcessStarted();
            CheckIfMacroFileExist();
            var macro = new SymbolMacro();
            var macroParametersConverter = new MacroParametersConverter(_insertMacroInstruction.MacroRepresentationType, _insertMacroInstruction.MacroVariant);
            // An open failure has already been logged by OpenMacro, so the instruction is simply
            // skipped.
            if (!OpenMacro(macro, macroParametersConverter))
                return;
            
            Page page = _projectPagesAssistance.GetOrCreatePage(_insertMacroInstruction.PageStructure,
                                                               macro.Page,
                                                               _insertionPointCalculator.InsertionMode,
                                                               MacroFilePath);
            // Without a page, nothing is inserted or deleted.
            if (page == null) return;

            if (_insertionPointCalculator.InsertionMode == Mode.Delete)
            {
                RemoveMatchingPlacementsFromPage(macro.Objects, page);
            }
            else
            {
                PointD referencePoint = GetReferencePoint(macro);
                // Evaluated before the position is calculated, so any sequencer the calculator
                // adopts is in effect for this insertion.
                bool sequencerEnabled = EnableSequencer(macro);
                PointD insertionPoint = CalculateInsertionPoint(_insertionPointCalculator,
                                                                macro.Location,
                                                                referencePoint,
                                                                macro.Size,
                                                                page,
                                                                _insertMacroSettings);
                Insert.MoveKind insertionMode = GetInsertionMode(_insertionPointCalculator);
                StorableObject[] insertedObjects = MacroInserter.SymbolMacro(macro,
                                                                             macroParametersConverter.GetRepresentationType(),
                                                                             macroParametersConverter.GetVariant(),
                                                                             page,
                                                                             insertionPoint,
                                                                             insertionMode,
                                                                             WindowMacro.Enums.NumerationMode.AsTemplate);
                // Processing continues after the warning, so the placeholder helpers still run,
                // and still lock the project, on an empty result.
                if (insertedObjects.Length ==0)
                    AddColisionWarningToInfoMessages(_insertMacroInstruction.MacroFilePath, page.Name);

                ReplacePlacehoderVariables(insertedObjects);
                RemovePlaceHolders(insertedObjects);

                // Restores Insert mode only when this instruction enabled the sequencer.
                if (sequencerEnabled)
                    _insertionPointCalculator.RestartMode(Mode.Insert);
            }
        }
    }
}
