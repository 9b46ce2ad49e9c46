/*
 * Shared machinery for instructions that place a macro file into the project. Subclasses implement
 * Process, while this base resolves the macro path, checks that it exists, opens the macro in the
 * requested representation and variant, and computes where it lands on a page. The insertion point
 * goes through the calculator's positioning, inch-to-millimetre scaling and a ladder adjustment.
 * When a raster is defined, it is also snapped to the grid and converted into page coordinates.
 * After insertion, subclasses pass the inserted objects to the placeholder helpers, which lock the
 * project, fill placeholder variables from the instruction and delete placeholders flagged for
 * removal. A missing variant, a bad number or a collision is logged to the generation info
 * manager; a missing macro file throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.DataModel.MasterData;
using Quadato.DorvaLix.DataModel.Planning;
using Quadato.DorvaLix.HEServices;
using AltaLio.Properties;
using AltaLio.ProjectStructure;
using AltaLio.Schematic.Serializers;

namespace AltaLio.Schematic.Generator
{
    internal abstract class InsertMacroInstructionProcessor : ITypicalInstructionProcessor
    {
        /// <summary>
        /// Subtracted from Y only after the point has been converted to page coordinates in
        /// AdjustInsertionPointForRaster.
        /// </summary>
        private const double c_symbolInsertionYAdjustmentFromBottomLeftPage = 4;
        /// <summary>
        /// Factor applied to both coordinates when the instruction's unit is inch, e.g. X = 2
        /// becomes 50.8.
        /// </summary>
        private const double c_oneInchEqualMillimeters = 25.4;
        /// <summary>
        /// Generation sources checked in UsePlaceholderSettings: the first must equal the whole
        /// source ignoring case, the other two only need to appear in the uppercased source.
        /// </summary>
        private const string c_ec = "EC";
        private const string c_cogineer = "COGINEER";
        private const string c_ebuild = "EBUILD";

        /// <summary>
        /// Created once per processor with planning-object insertion enabled, and used for every
        /// insertion the subclass performs.
        /// </summary>
        private readonly Insert _macroInserter;
        protected readonly InsertMacroInstructionType _insertMacroInstruction;
        protected readonly ProjectPagesAssistance _projectPagesAssistance;
        /// <summary>
        /// Stays null for the page processor, which never calls the point or sequencer helpers; the
        /// symbol and window processors supply it.
        /// </summary>
        protected readonly InsertionPointCalculator _insertionPointCalculator;
        protected readonly IGenerationInfoManager _generationInfoManager;

        /// <summary>
        /// Raised at the start of each Process through OnInsertMacroProcessStarted; as a public
        /// field, subscribers assign or combine delegates on it directly.
        /// </summary>
        public EventHandler InstructionProcessStartedEvent; 

        public abstract void Process();

        /// <summary>
        /// Path-map variables are substituted first and the result is then made absolute, so a path
        /// that is still relative resolves against the current working directory.
        /// </summary>
        public static string GetFullPath(string strProbablyRelativePath)
        {
            string resolvedPath = PathMap.SubstitutePath(strProbablyRelativePath);
            return Path.GetFullPath(resolvedPath);
        }

        /// <summary>
        /// Recomputed on every read, so each use resolves the path map again.
        /// </summary>
        public string MacroFilePath
        {
            get { return GetFullPath(_insertMacroInstruction.MacroFilePath); }
        }

        /// <summary>
        /// Uses the unresolved instruction path, so only the file name is shown, with no
        /// substitution.
        /// </summary>
        public string ActionText()
        {
            return Path.GetFileName(_insertMacroInstruction.MacroFilePath);
        }

        protected InsertMacroInstructionProcessor(InsertMacroInstructionType insertMacroInstruction, 
            ProjectPagesAssistance projectPagesAssistance, 
            IGenerationInfoManager generationInfoManager,
            InsertionPointCalculator insertionPointCalculator = null)
        {
            _insertMacroInstruction = insertMacroInstruction;
            _projectPagesAssistance = projectPagesAssistance;
            _generationInfoManager = generationInfoManager;
            _macroInserter = new Insert {ArePlanningObjectsInserted = true};
            _insertionPointCalculator = insertionPointCalculator;
        }

        /// <summary>
        /// The subclasses call this before opening the macro, so a missing file aborts Process with
        /// an exception instead of being logged as a message.
        /// </summary>
        protected void CheckIfMacroFileExist()
        {
            if (!File.Exists(MacroFilePath))
            {
                string message = string.Format(ResourcesUtilities.Strings.IDS_EECONE_MACRO_FILE_NOT_FOUND, MacroFilePath);
                throw new FileNotFoundException(message);
            }
        }

        public Insert MacroInserter
        {
            get { return _macroInserter; }
        }

        /// <summary>
        /// Returns false instead of throwing when the macro cannot be opened with the requested
        /// representation and variant. A DataModelException is logged as a missing variant with the
        /// file name, and callers then skip the instruction. Other exceptions propagate.
        /// </summary>
        protected bool OpenMacro(WindowMacro macro, MacroParametersConverter macroParametersConverter)
        {
            bool result = false;
            WindowMacro.Enums.RepresentationType repType = macroParametersConverter.GetRepresentationType();
            int variant = macroParametersConverter.GetVariant();
            try
            {
                macro.Open(MacroFilePath, _projectPagesAssistance.EplanProject, repType, variant);
                result = true;
            }
            catch (DataModelException)
            {
                string fileName = Path.GetFileName(MacroFilePath);
                _generationInfoManager.AddMessage(APIError.WM_VARIANT_NOT_FOUND, new[] { fileName });
            }
            return result;
        }

        protected void OnInsertMacroProcessStarted()
        {
            InstructionProcessStartedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Snaps the point to the raster using the target page's grid size, then converts it into
        /// the page's DWG_HE coordinate system. The fixed Y shift is applied last, so it is
        /// expressed in the converted coordinates.
        /// </summary>
        private void AdjustInsertionPointForRaster(InsertionPointCalculator insertionPointCalculator, ref PointD insertionPoint, Page insertionPage)
        {
            insertionPointCalculator.UpdatePointOfRasterAndTargetPageGrid(ref insertionPoint, insertionPage.GridSize);

            CoordinateService coordinateTransformation = new CoordinateService();
            insertionPoint = coordinateTransformation.ConvertCoordinate(insertionPage, insertionPoint, CoordinateService.CoordinateSystems.DWG_HE);
            insertionPoint.Y -= c_symbolInsertionYAdjustmentFromBottomLeftPage;
        }

        /// <summary>
        /// The instruction's XY-mode variables are pushed into the calculator, which computes a
        /// position from location, reference point and size. The result is scaled to millimetres
        /// for inch settings, shifted for the ladder using the page's plot frame, and snapped when
        /// a raster is defined. A FormatException in any of these steps is logged as a
        /// numerical-value error, and the point is returned as it stood before the failing step.
        /// </summary>
        protected PointD CalculateInsertionPoint(InsertionPointCalculator insertionPointCalculator,
                                                 PointD location,
                                                 PointD referencePoint,
                                                 PointD size,
                                                 Page insertionPage, 
                                                 InsertMacroInstructionSettings insertMacroSettings)
        {
            var insertionPoint = new PointD();
            Dictionary<string, string> variables = PlaceHolderVariables.GetXYModeVariables(_insertMacroInstruction.Variables.Variables);
            insertionPointCalculator.SetXYModeVariables(variables);
            try
            {
                Point point = insertionPointCalculator.CalculatePosition(new Point(location.X, location.Y),
                                                                        new Point(referencePoint.X, referencePoint.Y),
                                                                        new Point(size.X, size.Y));
                insertionPoint = new PointD(point.X, point.Y);

                // Units are converted before the ladder adjustment, so the ladder step receives
                // millimetre values.
                insertionPoint = ConvertUnits(insertionPoint, insertMacroSettings.Unit);
                insertionPointCalculator.AdjustInsertionPointForLadder(ref insertionPoint, insertionPage.PlotFrame);

                if (insertionPointCalculator.IsRasterDefined)
                    AdjustInsertionPointForRaster(insertionPointCalculator, ref insertionPoint, insertionPage);
            }
            catch (FormatException ex)
            {
                _generationInfoManager.AddMessage(APIError.NUMERICAL_VALUE_EXPECTED, new[] {ex.Message});
            }
            return insertionPoint;
        }

        /// <summary>
        /// Uses the macro's stored reference point when it has one; otherwise the macro computes
        /// one into a fresh point.
        /// </summary>
        protected PointD GetReferencePoint(WindowMacro macro)
        {
            PointD referencePoint = new PointD();
            if (macro.HasReferencePoint)
            {
                referencePoint = (PointD) macro.ReferencePoint;
            }
            else
            {
               macro.CalculateReferencePoint(ref referencePoint);
            }
            return referencePoint;
        }

        /// <summary>
        /// Returns a new point. Only inch is scaled and every other unit passes through unchanged,
        /// e.g. (4, 10) inch becomes (101.6, 254).
        /// </summary>
        private PointD ConvertUnits(PointD insertionPoint, MeasuringUnit unit)
        {
            var newInsertionPoint = new PointD(insertionPoint.X, insertionPoint.Y);
           
            if (unit == MeasuringUnit.inch)
            {
                newInsertionPoint.X = insertionPoint.X * c_oneInchEqualMillimeters;
                newInsertionPoint.Y = insertionPoint.Y * c_oneInchEqualMillimeters;
            }
            return newInsertionPoint;
        }


        /// <summary>
        /// Only Mode.Absolute maps to an absolute move; every other mode yields Relative.
        /// </summary>
        protected Insert.MoveKind GetInsertionMode(InsertionPointCalculator insertionPointCalculator)
        {
            Insert.MoveKind kind = Insert.MoveKind.Relative;
            if (insertionPointCalculator.InsertionMode == Mode.Absolute)
            {
                kind = Insert.MoveKind.Absolute;
            }
            return kind;
        }

        /// <summary>
        /// Collects the placeholders among the inserted objects. When the source uses placeholder
        /// settings, only those flagged for use are kept; otherwise all are kept. The project is
        /// locked, and when auto-locking is off each collected placeholder is smart-locked, before
        /// FillInVariables writes the instruction's variables using the resolved macro path.
        /// </summary>
        protected void ReplacePlacehoderVariables(IEnumerable<StorableObject> insertedObjects)
        {
            var placeholdersList = new List<PlaceHolder>();
            foreach (StorableObject tempObject in insertedObjects)
            {
                var placeholder = tempObject as PlaceHolder;
                if (placeholder != null &&
                    (!UsePlaceholderSettings() || placeholder.Properties.PLACEHOLDER_USE_IN_COGINEER))
                placeholdersList.Add(tempObject as PlaceHolder);
           }

            _projectPagesAssistance.LockProject();
            //http://www.eplan.de/support/knowledgebase/kbaview/P4198/
            if (!SafetyPoint.GetAutoLockingState())
            {
                foreach (PlaceHolder plh in placeholdersList)
                {
                    plh.SmartLock();
                }
            }
            // we have to devide placeholders for this forloop and this foreach
            // because we want to lock project before adding properties because adding properties is expensive
            var placeHolderVariables = new PlaceHolderVariables(placeholdersList, _generationInfoManager);
            
            placeHolderVariables.FillInVariables(_insertMacroInstruction.Variables.Variables, MacroFilePath);
        }

        /// <summary>
        /// Removes a placeholder only when placeholder settings apply to this source and the
        /// placeholder is flagged both for use and for deletion after use. For any other source, no
        /// placeholder is removed.
        /// </summary>
        protected void RemovePlaceHolders(IEnumerable<StorableObject> insertedObjects)
        {
            foreach (StorableObject tempObject in insertedObjects)
            {
                var placeholder = tempObject as PlaceHolder;
                if (placeholder != null && UsePlaceholderSettings() && 
                    placeholder.Properties.PLACEHOLDER_USE_IN_COGINEER && 
                    placeholder.Properties.PLACEHOLDER_DELETE_AFTER_USAGE_IN_COGINEER)
                    placeholder.Remove();
            }
        }

        /// <summary>
        /// The dictionary serves as a set keyed by PlacementComparer equality, so duplicate inputs
        /// collapse into one key. Every page placement that compares equal to any given placement
        /// is removed.
        /// </summary>
        protected void RemoveMatchingPlacementsFromPage(Placement[] placementToDelete, Page pageToClean)
        {
            var dictionary = new Dictionary<Placement, Placement>(new PlacementComparer<Placement>());
            foreach (Placement placementObject in placementToDelete)
            {
                dictionary[placementObject] = placementObject;
            }
            foreach (Placement placement in pageToClean.AllPlacements)
            {
                if (dictionary.ContainsKey(placement))
                    placement.Remove();
            }
        }

        /// <summary>
        /// Callers pass the instruction's unresolved macro path, not the resolved MacroFilePath.
        /// </summary>
        protected void AddColisionWarningToInfoMessages(string macroFilePath, string pageName)
        {
            _generationInfoManager.AddMessage(APIError.MACRO_COLLISION, new[] {macroFilePath, pageName});
        }

        /// <summary>
        /// An unparsable direction leaves the enum's default value. The offset has commas turned
        /// into dots and is parsed with the invariant culture, so "2,5" and "2.5" both give 2.5.
        /// The result tells callers whether the calculator adopted the sequencer; when true, they
        /// restart Insert mode after inserting.
        /// </summary>
        protected bool EnableSequencer(WindowMacro macro)
        {
            SequencerDirections direction = SequencerDirections.None;
            Enum.TryParse(_insertMacroInstruction.SequencerData.Direction, out direction);
            var movedReferencePoint = new Point(macro.Location.X, macro.Location.Y);
            var macroSize = new Point(macro.Size.X, macro.Size.Y);
            double offset = Convert.ToDouble(_insertMacroInstruction.SequencerData.Offset.Replace(',', '.'), CultureInfo.InvariantCulture);

            bool result = _insertionPointCalculator.AdoptSequencer(direction, offset, movedReferencePoint, macroSize);
            return result;
        }

        /// <summary>
        /// Only planning segments are stamped with the configured created-by value; other object
        /// types are skipped.
        /// </summary>
        protected static void MarkInsertedPlanningSegments(IEnumerable<StorableObject> insertedObjects)
        {
            foreach (StorableObject tempObject in insertedObjects)
            {
                var planningSegment = tempObject as PlanningSegment;
                if (planningSegment != null)
                {
                    planningSegment.Properties.DMPLAOBJECT_AUTO_CREATED_INFO = Properties.Settings.Default.PAGE_CREATED_BY_EEC;
                }
            }
        }

        /// <summary>
        /// E.g. "ec" and "EBUILD-job" match, but "eco" does not, because "EC" must equal the whole
        /// source while the other tokens may appear anywhere in it.
        /// </summary>
        private bool UsePlaceholderSettings()
        {
            return _generationInfoManager.Source.Equals(c_ec, StringComparison.InvariantCultureIgnoreCase) || _generationInfoManager.Source.ToUpper().Contains(c_cogineer) ||_generationInfoManager.Source.ToUpper().Contains(c_ebuild);
        }
    }
}
