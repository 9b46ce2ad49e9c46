/*
 * Inserts a page macro. Each macro page is either kept for normal insertion or, when its target
 * resolves to an existing page, has its placements copied onto that page through a temporary
 * window macro and is then removed from the macro. The pages that remain are inserted together,
 * and a name conflict is logged instead of thrown. Objects from both routes are gathered into one
 * list, which gets planning-segment marking, placeholder filling and placeholder removal. In
 * Delete mode only the file check runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.DataModel.MasterData;
using Quadato.DorvaLix.HEServices;
using AltaLio.ProjectStructure;
using AltaLio.Schematic.Serializers;

namespace AltaLio.Schematic.Generator
{
    class InsertPageMacroInstructionProcessor : InsertMacroInstructionProcessor
    {
        /// <summary>
        /// Only compared against Delete; any other mode leads to insertion.
        /// </summary>
        private Mode _insertionMode;

        public InsertPageMacroInstructionProcessor(InsertMacroInstructionType insertMacroInstruction,
            ProjectPagesAssistance projectPagesAssistance,
            Mode insertionMode, IGenerationInfoManager generationInfoManager)
            : base(insertMacroInstruction, projectPagesAssistance, generationInfoManager)
        {
            _insertionMode = insertionMode;
        }

        public override void Process()
        {
            OnInsertMacroProcessStarted();

            // The file check runs before the Delete return, so a missing macro throws even in
            // Delete mode.
            CheckIfMacroFileExist();
            if (_insertionMode == Mode.Delete)
                return;
            var pageMacro = new PageMacro();
            // Opens the macro and merges pages into existing ones first; the returned list already
            // holds the objects copied onto existing pages.
            var storableObjectsToRunSmartLock = AdjustPageMacroToInsert(pageMacro, MacroFilePath);
            StorableObject[] insertedObjects = null;
            try
            {
                // Only the pages still in the macro after merging are inserted here; with none
                // left, insertedObjects stays null and only merged objects are post-processed.
                if (pageMacro.Pages.Length > 0)
                    insertedObjects = MacroInserter.PageMacro(pageMacro, null, _projectPagesAssistance.EplanProject, false);
            }
            catch (NameConflictException)
            {
                // The message names the macro's first page.
                _generationInfoManager.AddMessage(APIError.PAGENAME_CONFLICT, new []{pageMacro.Pages[0].IdentifyingName});
            }
            
            if (insertedObjects != null)
            {
                // Placements of newly inserted pages join the merged objects so that both get the
                // same post-processing; inserted objects that are not pages are not added.
                foreach (var storableObject in insertedObjects)
                {
                    if (storableObject is Page)
                    {
                        storableObjectsToRunSmartLock.AddRange((storableObject as Page).AllPlacements);
                    }
                }
            }
            MarkInsertedPlanningSegments(storableObjectsToRunSmartLock);
            ReplacePlacehoderVariables(storableObjectsToRunSmartLock);
            RemovePlaceHolders(storableObjectsToRunSmartLock);
        }

        /// <summary>
        /// For each macro page, builds the target full name and asks the pages assistance to
        /// prepare insertion, passing the page's distance from the first page. Getting the same
        /// page back keeps it for normal insertion. Getting null removes every macro page and
        /// returns what has been copied so far. Any other page is an existing target that receives
        /// the copied placements.
        /// </summary>
        private List<StorableObject> AdjustPageMacroToInsert(PageMacro pageMacro, string macroFilePath)
        {
            var storableObjectsToRunSmartLock = new List<StorableObject>();

            var pageNameProcessor = new PageNameProcessor();
            pageMacro.Open(macroFilePath, _projectPagesAssistance.EplanProject);
            int[] pageDistances = pageNameProcessor.CalculateDistancesFromFirstPages(pageMacro.Pages);
            int i = 0;
            PagePropertyList pagePropertyList;
            // For a zero-page structure, distance stays 0 for every page and the distance index
            // never advances.
            var isZeroPage = _insertMacroInstruction.PageStructure.IsZeroPage;
            int distance = 0;
            foreach (Page pageMacroPage in pageMacro.Pages)
            {
                pagePropertyList = PageFullNameFactory.Get(_insertMacroInstruction.PageStructure, pageMacroPage, _projectPagesAssistance.EplanProject, _generationInfoManager);
                if (!isZeroPage)
                {
                    distance = pageDistances[i++];
                }
                Page resultPage = _projectPagesAssistance.PreparePageInsertingForPageMacro(pagePropertyList, pageMacroPage, distance);
                if (resultPage == pageMacroPage)
                {
                    continue;
                }
                else if (resultPage == null)
                {
                    Array.ForEach(pageMacro.Pages, page => page.Remove());
                    return storableObjectsToRunSmartLock;
                }
                storableObjectsToRunSmartLock.AddRange(CopyObjectsFromMacroPageToExistingPage(pageMacroPage, resultPage));
                pageMacroPage.Remove();
            }
            return storableObjectsToRunSmartLock;
        }

        /// <summary>
        /// Wraps the source page's placements in a window macro saved to a temporary file, then
        /// inserts it on the target page at the origin with an absolute move and the same
        /// representation and variant index used to create it. A BaseException is logged as a
        /// collision and leaves an empty list. The temporary file is deleted in every case.
        /// </summary>
        private List<StorableObject> CopyObjectsFromMacroPageToExistingPage(Page sourcePage, Page targetPage)
        {
            var storableObjectsToRunSmartLock = new List<StorableObject>();
            string tempFile = Path.GetTempFileName();

            var placements = sourcePage.AllPlacements;
            var macroName = new MultiLangString();
            var windowMacro = new WindowMacro();
            windowMacro.Create(tempFile, sourcePage.MacroRepresentationType, 1, placements, macroName, new PointD(0, 0));
            try
            {
                storableObjectsToRunSmartLock = MacroInserter.WindowMacro(windowMacro, sourcePage.MacroRepresentationType, 1, targetPage, new PointD(0, 0), Insert.MoveKind.Absolute).ToList();
            }
            catch (BaseException)
            {
                AddColisionWarningToInfoMessages(_insertMacroInstruction.MacroFilePath, targetPage.Name);
            }
            finally
            {
                File.Delete(tempFile);
            }

            return storableObjectsToRunSmartLock;
        }
    }
}
