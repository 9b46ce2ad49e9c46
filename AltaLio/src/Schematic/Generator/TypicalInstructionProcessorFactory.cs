/*
 * Builds the processor for each typical instruction, and every processor it creates shares one set
 * of helpers. The constructor uses events to wire a page-structure notifier, a ladder helper and
 * an insertion-mode manager to a single insertion-point calculator. State changed while handling
 * one instruction therefore affects where later macros are placed. Build picks a processor by
 * instruction type and, for macros, by file extension, and caches the page structure and ladder
 * value for inserts.
 */
using System.IO;
using System.Xml.Serialization;
using Quadato.DorvaLix.DataModel;
using AltaLio.Schematic.Serializers;

namespace AltaLio.Schematic.Generator
{
    internal class TypicalInstructionProcessorFactory
    {
        private readonly Project _eplProj;
        private readonly InsertionModeManager _insertionModeManager;
        private readonly InsertionPointCalculator _insertionPointCalculator;
        private readonly InsertMacroInstructionSettings _insertMacroSettings;
        private readonly LadderAssistance _ladderAssistance;
        private readonly PageStructureChangeNotifier _pageStructureChangeNotifier;
        /// <summary>
        /// These two fields are not readonly because ReassignInfoManager and InitPagesAssistance
        /// replace them after construction.
        /// </summary>
        private IGenerationInfoManager _generationInfoManager;
        private ProjectPagesAssistance _projectPagesAssistance;

        public TypicalInstructionProcessorFactory(Project eplProj, GenerationSettingsType generationSettings,
            IGenerationInfoManager generationInfoManager)
        {
            _eplProj = eplProj;
            _generationInfoManager = generationInfoManager;

            _pageStructureChangeNotifier = new PageStructureChangeNotifier();

            _ladderAssistance = new LadderAssistance(generationSettings.Ladder, _generationInfoManager);
            _insertionModeManager = new InsertionModeManager();

            _insertionPointCalculator = new InsertionPointCalculator(_generationInfoManager) {Ladder = _ladderAssistance};

            // These subscriptions route every page-structure, ladder and insertion-mode event from
            // these helpers to the same calculator that the insert processors use.
            _pageStructureChangeNotifier.PageStructureChangedEvent +=
                _insertionPointCalculator.OnPageStructureChangedEventHandler;
            _ladderAssistance.LadderChangedEvent += _insertionPointCalculator.OnLadderChangedEventHandler;
            _insertionModeManager.StartInsertionModeEvent += _insertionPointCalculator.OnStartInsertionModeEventHandler;
            _insertionModeManager.RestoreInsertionModeEvent +=
                _insertionPointCalculator.OnRestoreInsertionModeEventHandler;

            _insertMacroSettings = new InsertMacroInstructionSettings(generationSettings.Unit, generationSettings.Ladder);

            InitPagesAssistance(_generationInfoManager);
        }

        public ITypicalInstructionProcessor Build(InstructionType instructionType)
        {
            ITypicalInstructionProcessor o = null;

            switch (instructionType)
            {
                case ModeInstructionType modeInstructionType:
                    o = new ModeInstructionProcessor(modeInstructionType.Type, _insertionModeManager);
                    break;

                case ScriptInstructionType _:
                    o = new ScriptInstructionProcessor(((ScriptInstructionType) instructionType).FileName,
                        _projectPagesAssistance.EplanProject.ProjectLinkFilePath, _generationInfoManager);
                    break;

                case UpdateReportsInstructionType _:
                    o = new UpdateReportsInstructionProcessor(_projectPagesAssistance.EplanProject,
                        _generationInfoManager);
                    break;

                case InsertMacroInstructionType insertMacroInstructionType:
                {
                    var xmlType = insertMacroInstructionType;

                    // Removal is checked before the extension, so a page name marked for removal
                    // is handled by removal even when the macro file has a known extension.
                    if (RemovePageBasedOnTypicalPageNameProcessor.IsPageMarkedForRemoval(xmlType.PageStructure
                        .PageName))
                        o = new RemovePageBasedOnTypicalPageNameProcessor(xmlType.PageStructure,
                            _projectPagesAssistance, xmlType.MacroFilePath,
                            xmlType.DeleteOnlyAutomaticalyGeneratedPages);
                    else
                    {
                        // GetExtension gives null only for a null path; o then stays null, and the
                        // unrecognized-command error is logged below.
                        var extension = Path.GetExtension(xmlType.MacroFilePath);

                        if (extension != null)
                            switch (extension.ToLower())
                            {
                                case ".ema":
                                    o = new InsertWindowMacroInstructionProcessor(xmlType, _projectPagesAssistance,
                                        _insertionPointCalculator, _insertMacroSettings, _generationInfoManager);
                                    break;

                                case ".ems":
                                    o = new InsertSymbolMacroInstructionProcessor(xmlType, _projectPagesAssistance,
                                        _insertionPointCalculator, _insertMacroSettings, _generationInfoManager);
                                    break;

                                case ".emp":
                                    o = new InsertPageMacroInstructionProcessor(xmlType, _projectPagesAssistance,
                                        _insertionPointCalculator.InsertionMode, _generationInfoManager);
                                    break;

                                // Any other extension, including none, logs MACRO_FILE_NOT_FOUND
                                // with the path and returns a do-nothing processor rather than
                                // null.
                                default:
                                    o = new NothingToInsertInstructionProcessor();
                                    _generationInfoManager.AddMessage(APIError.MACRO_FILE_NOT_FOUND,
                                        new[] {xmlType.MacroFilePath});
                                    break;
                            }

                        // Only the three insert processors reach this block; the do-nothing
                        // processor skips the caching and event wiring.
                        if (o != null && !(o is NothingToInsertInstructionProcessor))
                        {
                            // The page structure text and zero-page flag go to the notifier, whose
                            // PageStructureChangedEvent feeds the calculator.
                            _pageStructureChangeNotifier.CachePageStructure(
                                xmlType.PageStructure.GetAsText,
                                xmlType.PageStructure.IsZeroPage);

                            // The ladder value is read from the instruction's variables under the
                            // settings' Ladder key, and only when the ladder helper is on.
                            if (_ladderAssistance.IsOn)
                                _ladderAssistance.CacheLadder(xmlType.Variables.GetValue(_insertMacroSettings.Ladder));

                            // The cast needs each insert processor to be an
                            // InsertMacroInstructionProcessor, or it throws InvalidCastException;
                            // the hook tells the calculator when processing starts.
                            var x = (InsertMacroInstructionProcessor) o;
                            x.InstructionProcessStartedEvent += _insertionPointCalculator
                                .OnInsertMacroProcessingStartedHandler;
                        }
                    }

                    break;
                }
            }

            // o is null here for an unhandled instruction type or a null macro path, and the
            // caller gets null back.
            if (o == null)
                _generationInfoManager.AddMessage(APIError.API_EXCEPTION, new[] {"Unrecognized name or command"});

            return o;
        }

        public void InitPagesAssistance(IGenerationInfoManager generationInfoManager)
        {
            _projectPagesAssistance = new ProjectPagesAssistance(_eplProj, generationInfoManager);
        }

        /// <summary>
        /// Updates only this factory and the ladder helper; the calculator, the pages assistance
        /// and any processors already built keep the manager they were given.
        /// </summary>
        public void ReassignInfoManager(GenerationInfoManager generationInfoManager)
        {
            _generationInfoManager = generationInfoManager;

            _ladderAssistance.ResetInfoManager(_generationInfoManager);
        }
    }
}
