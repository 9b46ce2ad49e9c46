/*
 * Runs the instructions of schematic typicals, one after another, against a project. The
 * constructor creates the GenerationInfoManager before the TypicalInstructionProcessorFactory
 * because the factory receives it. StartNewLogger replaces the manager, and
 * ClearePageCacheBeforeNewGeneration hands the current manager to the factory again.
 * ProcessTypical builds one processor per instruction, logs its action text, calls the before and
 * after callbacks around Process, and stops on user cancellation or on the generation-stopping
 * exceptions.
 */
using System;
using Quadato.DorvaLix.DataModel;
using AltaLio.Schematic.Serializers;
using AltaLio.ProjectStructure;

namespace AltaLio.Schematic.Generator
{
    public class SchematicGenerator
    {
        private readonly Project _eplanProject;
        private readonly GenerationSettingsType _generationSettings;
        /// <summary>
        /// Both callbacks are invoked without a null check, so they must be assigned before
        /// ProcessTypical runs any instruction.
        /// </summary>
        public EventHandler<ProgressEventArgs> AfterTypicalInstructionProcessing;
        public Action<string> BeforeTypicalInstructionProcessing;
        private GenerationInfoManager _generationInfoManager;
        private readonly TypicalInstructionProcessorFactory _typicalInstructionFactory;

        public SchematicGenerator(Project eplanProject, GenerationSettingsType generationSettings, IInfo info)
        {
            _eplanProject = eplanProject;
            _generationSettings = generationSettings;
            StartNewLogger(info);

            _typicalInstructionFactory = new TypicalInstructionProcessorFactory(_eplanProject, _generationSettings,
                _generationInfoManager);
        }

        /// <summary>
        /// Call this between typicals and after StartNewLogger, so that the factory and its page
        /// helper log into the current manager.
        /// </summary>
        public void ClearePageCacheBeforeNewGeneration()
        {
            _typicalInstructionFactory.ReassignInfoManager(_generationInfoManager);
            // to process a few typicals from one instance of Generator
            _typicalInstructionFactory.InitPagesAssistance(_generationInfoManager);
        }

        public void ProcessTypical(TypicalDataType schematicTypical)
        {
            // process either insert or delete tokens for an entire object set
            foreach (InstructionType instructionType in schematicTypical.Instructions)
            {
                // Source and Row are set before Build, so messages raised while building or
                // processing carry this instruction's location.
                _generationInfoManager.Source = schematicTypical.Source;
                _generationInfoManager.Row = instructionType.Row.ToString();

                ITypicalInstructionProcessor typicalInstructionProcessor = _typicalInstructionFactory.Build(instructionType);
                // Instructions with nothing to insert are skipped without a message or callback.
                if (typicalInstructionProcessor is NothingToInsertInstructionProcessor)
                    continue;
                try
                {
                    var actionText = typicalInstructionProcessor.ActionText();
                    _generationInfoManager.AddMessage(APIError.PROCESSING_INSTRUCTION, actionText);
                    BeforeTypicalInstructionProcessing.Invoke(actionText);
                    typicalInstructionProcessor.Process();
                    var args = new ProgressEventArgs();
                    AfterTypicalInstructionProcessing.Invoke(this, args);
                    // The after-callback can set Cancelled on the args it receives to end the loop
                    // after this instruction.
                    if (UserCanceledGeneration(args))
                        break;
                }
                catch (GenerationBreakOnErrorException)
                {
                    // Logging can itself throw GenerationBreakOnErrorException; that exception is
                    // swallowed so the loop still ends through the break.
                    try
                    {
                        _generationInfoManager.AddMessageWithoutSourceInformation(APIError.GENERATION_WAS_CANCELLED_ON_FIRST_ERROR);
                    }
                    catch (GenerationBreakOnErrorException)
                    {
                    }
                    break;
                }
                catch (GenerationStopperException)
                {
                    break;
                }
                catch (Exception e)
                {
                    // The message is logged if possible, and stop exceptions raised by logging are
                    // swallowed. The original exception is then rethrown with its stack.
                    try
                    {
                        _generationInfoManager.AddMessageWithoutSourceInformation(APIError.API_EXCEPTION, e.Message);
                    }
                    catch (Exception stop) when (stop is GenerationStopperException || stop is GenerationBreakOnErrorException)
                    {
                    }
                    throw;
                }
            }
        }

        private bool UserCanceledGeneration(ProgressEventArgs args)
        {
            var cancelled = args.Cancelled;
            return cancelled;
        }

        public void SaveLogFile()
        {
            _generationInfoManager.LogMessagesToFile();
        }

        public void StartNewLogger(IInfo info)
        {
            MessageFormatter messageFormatter = new MessageFormatter();
            // The log folder is the project's directory.
            _generationInfoManager = new GenerationInfoManager(_generationSettings, messageFormatter, info)
                { TypicalLogFolder = _eplanProject.ProjectDirectoryPath };
        }
    }
}
