/*
 * Finds, creates and removes project pages for the instruction processors. It marks each page it
 * makes with the settings value PAGE_CREATED_BY_EEC in PAGE_AUTO_CREATED_INFO, which is how later
 * lookups tell generated pages from hand-made ones. Every lookup builds a PagePropertyList through
 * PageFullNameFactory and passes it to FindPage, which sets an exact-name filter on the project
 * and takes the first page that matches. The _pagesCache list holds the identifying names of pages
 * made or readied by this instance, so a page produced earlier in the same generation is reused
 * rather than removed and rebuilt. Overwrite, not-found, locking and protection problems are
 * reported through the shared IGenerationInfoManager rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.MasterData;
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.ProjectStructure;
using AltaLio.Schematic.Serializers;
using Properties = AltaLio.Properties;
using Page = Quadato.DorvaLix.DataModel.Page;
using Project = Quadato.DorvaLix.DataModel.Project;

namespace AltaLio.Schematic.Generator
{
    internal class ProjectPagesAssistance
    {
        private readonly Project _eplanProject;
        public Project EplanProject
        {
            get
            {
                return _eplanProject;
            }
        }
        private readonly IGenerationInfoManager _generationInfoManager;
        /// <summary>
        /// Identifying names of pages created or readied by this instance. Nothing here removes
        /// entries, so the list only grows for the lifetime of the object.
        /// </summary>
        private readonly List<string> _pagesCache;
        /// <summary>
        /// Raised from CreateNewPage after each page is built successfully. It is not raised for
        /// macro pages readied in PreparePageInsertingForPageMacro.
        /// </summary>
        public event EventHandler NewPageCreatedEvent;

        public ProjectPagesAssistance(Project eplanProject, IGenerationInfoManager generationInfoManager)
        {
            _eplanProject = eplanProject;
            _generationInfoManager = generationInfoManager;
            _pagesCache = new List<string>();
        }

        /// <summary>
        /// In Add and Delete modes the page must already exist and be marked as generated;
        /// otherwise null comes back with a logged error. In other modes a generated page already
        /// in the cache is reused. Every remaining case goes to CreateEECOnePage, which replaces a
        /// generated page, creates a missing one, or returns null for a hand-made one.
        /// </summary>
        public Page GetOrCreatePage(PageStructureType pageStructure, Page macroPage, Mode generationMode, string macroFilePath)
        {
            PagePropertyList pagePropertyList = PageFullNameFactory.Get(pageStructure, macroPage, _eplanProject, _generationInfoManager);

            Page retPage = FindPage(_eplanProject, pagePropertyList);

            // Computed once before the mode check because both branches use it; it is false when
            // retPage is null.
            bool isPageEec = IsPageCreatedByEecOne(retPage);
            if (IsToFindPage(generationMode))
            {
                FindPageEEC(isPageEec, macroFilePath, ref retPage);
            }
            else if (!isPageEec || !_pagesCache.Contains(retPage.IdentifyingName))
            {
                // Reached for a missing page, a hand-made page, or a generated page from an
                // earlier run. The short-circuit on !isPageEec keeps IdentifyingName from being
                // read on a null page.
                retPage = CreateEECOnePage(retPage, pagePropertyList, macroPage);
            }
            return retPage;
        }

        /// <summary>
        /// A missing page is only logged and stays null. A hand-made page is logged and cleared so
        /// the caller never writes into it. A generated page passes through unchanged.
        /// </summary>
        private void FindPageEEC(bool isPageEec, string macroFilePath, ref Page retPage)
        {
            if (retPage == null)
                LogPageNotFoundError(macroFilePath);
            else if (!isPageEec)
            {
                LogPageOverwriteError(retPage);
                retPage = null;
            }
        }

        private bool IsToFindPage(Mode generationMode)
        {
            // Only Add and Delete look pages up; every other Mode may create or replace them.
            return generationMode == Mode.Add || generationMode == Mode.Delete;
        }

        /// <summary>
        /// A null macro page is passed, so the name comes from pageStructure alone. When
        /// deleteOnlyAutomaticalyGeneratedPages is false, a found page is removed whether it is
        /// protected or not.
        /// </summary>
        public void RemovePage(PageStructureType pageStructure, bool deleteOnlyAutomaticalyGeneratedPages)
        {
            PagePropertyList pagePropertyList = PageFullNameFactory.Get(pageStructure, null, _eplanProject, _generationInfoManager);
            Page page = FindPage(_eplanProject, pagePropertyList);
            if (page != null && (!deleteOnlyAutomaticalyGeneratedPages || !IsPageProtected(page)))
                RemovePageFromProject(page);
        }

        /// <summary>
        /// A case-insensitive ".emp" ending selects the page-macro path; any other ending is opened
        /// as a window macro.
        /// </summary>
        public void RemoveMacroPages(PageStructureType pageStructure, string strMacroName, bool deleteOnlyAutomaticalyGeneratedPages)
        {
            if (strMacroName.EndsWith(".emp", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                IsPageMacroExtensionsOk(pageStructure, strMacroName, deleteOnlyAutomaticalyGeneratedPages);
            }
            else
            {
                IsWindowMacroExtension(pageStructure, strMacroName, deleteOnlyAutomaticalyGeneratedPages);
            }
        }

        /// <summary>
        /// The target name is derived from the window macro's single page, so at most one project
        /// page is removed.
        /// </summary>
        private void IsWindowMacroExtension(PageStructureType pageStructure, string strMacroName, bool deleteOnlyAutomaticalyGeneratedPages)
        {
            WindowMacro windowMacro = new WindowMacro();
            windowMacro.Open(strMacroName, EplanProject);
            PagePropertyList pagePropertyList = PageFullNameFactory.Get(pageStructure, windowMacro.Page, _eplanProject,
                _generationInfoManager);
            Page page = FindPage(_eplanProject, pagePropertyList);
            if (IsPageValidtoRemove(page, deleteOnlyAutomaticalyGeneratedPages))
                RemovePageFromProject(page);
        }

        private void IsPageMacroExtensionsOk(PageStructureType pageStructure, string strMacroName, bool deleteOnlyAutomaticalyGeneratedPages)
        {
            PageMacro pageMacro = new PageMacro();
            pageMacro.Open(strMacroName, EplanProject);
            // For zero pages each macro page maps to its own target name, so the counterpart of
            // every macro page is looked up and removed.
            if (pageStructure.IsZeroPage)
            {
                foreach (Page macroPage in pageMacro.Pages)
                {
                    PagePropertyList pagePropertyList = PageFullNameFactory.Get(pageStructure, macroPage, _eplanProject,
                        _generationInfoManager);
                    Page page = FindPage(_eplanProject, pagePropertyList);
                    if (IsPageValidtoRemove(page, deleteOnlyAutomaticalyGeneratedPages))
                        RemovePageFromProject(page);
                }
            }
            else
            {
                // Otherwise each target name is the first macro page's name moved by that page's
                // distance from the first page, using the counter and subcounter from
                // CalculatePageNameDataFor.
                PageNameProcessor pageNameProcessor = new PageNameProcessor();
                int[] distances = pageNameProcessor.CalculateDistancesFromFirstPages(pageMacro.Pages);
                foreach (int distanceFromPage in distances)
                {
                    // A fresh property list is built on each pass because the lines below
                    // overwrite its PAGE_COUNTER and PAGE_SUBCOUNTER.
                    PagePropertyList pagePropertyList = PageFullNameFactory.Get(pageStructure, pageMacro.Pages[0], _eplanProject, _generationInfoManager);
                    PageNameProcessor _pageNameProcessor = new PageNameProcessor();
                    PageNameData macroPageNameData = _pageNameProcessor.GetPageNameFrom(pagePropertyList);
                    PageNameData calculatedPageNameData = _pageNameProcessor.CalculatePageNameDataFor(macroPageNameData, distanceFromPage);
                    pagePropertyList.PAGE_COUNTER = calculatedPageNameData.PageNameCounter;
                    pagePropertyList.PAGE_SUBCOUNTER = calculatedPageNameData.PageNameSubCounter;
                    Page page = FindPage(_eplanProject, pagePropertyList);
                    if (IsPageValidtoRemove(page, deleteOnlyAutomaticalyGeneratedPages))
                        RemovePageFromProject(page);
                }
            }
        }

        /// <summary>
        /// This is the same test RemovePage writes inline: the page exists, and either protection
        /// is ignored or the page is not protected.
        /// </summary>
        private bool IsPageValidtoRemove(Page page, bool deleteOnlyAutomaticalyGeneratedPages)
        {
            return page != null && (!deleteOnlyAutomaticalyGeneratedPages || !IsPageProtected(page));
        }

        /// <summary>
        /// A page counts as protected when either write-protect flag is true, or when
        /// PAGE_AUTO_CREATED_INFO holds a non-empty value other than the generated marker. Each
        /// property is checked with Exists and IsEmpty first, so an absent or blank value counts as
        /// unset. Any protected page is also logged by name.
        /// </summary>
        private bool IsPageProtected(Page page)
        {
            bool isProtected = false;
            if (page.Properties.Exists(Quadato.DorvaLix.DataModel.Properties.Page.WRITEPROTECTED) && !page.Properties.WRITEPROTECTED.IsEmpty)
                isProtected = page.Properties.WRITEPROTECTED.ToBool();

            if (page.Properties.Exists(Quadato.DorvaLix.DataModel.Properties.Page.WRITEPROTECTED_AUTOMATIC) && !page.Properties.WRITEPROTECTED_AUTOMATIC.IsEmpty)
                isProtected = isProtected || page.Properties.WRITEPROTECTED_AUTOMATIC.ToBool();

            if (page.Properties.Exists(Quadato.DorvaLix.DataModel.Properties.Page.PAGE_AUTO_CREATED_INFO) && !page.Properties.PAGE_AUTO_CREATED_INFO.IsEmpty
                && page.Properties.PAGE_AUTO_CREATED_INFO != Properties.Settings.Default.PAGE_CREATED_BY_EEC)
                isProtected = true;

            if (isProtected)
                LogPageProtected(page.Name);
            return isProtected;
        }

        /// <summary>
        /// A hand-made page is refused with a logged error and null. If CreateNewPage fails it
        /// returns null, and the copy and cache steps then do nothing.
        /// </summary>
        private Page CreateEECOnePage(Page retPage, PagePropertyList pagePropertyList, Page macroPage)
        {
            bool isPageEec = IsPageCreatedByEecOne(retPage);
            if (!isPageEec && retPage != null)
            {
                LogPageOverwriteError(retPage);
                return null;
            }

            // The old generated page is removed before creation so that the new page can take its
            // names.
            if (retPage != null) RemovePageFromProject(retPage);
            retPage = CreateNewPage(pagePropertyList);
            CopyCommonPropertiesFromMacroPage(macroPage, ref retPage);

            CachePageAsCreatedInThisGeneration(retPage);
            return retPage;
        }

        /// <summary>
        /// Locks all project objects if the project is not already locked, inside a LockingStep
        /// scope that is disposed on exit.
        /// </summary>
        public void LockProject()
        {
            using (new LockingStep())
            {
                if (!_eplanProject.IsLocked)
                    _eplanProject.LockAllObjects();
            }
        }

        private void LogPageOverwriteError(Page retPage)
        {
            _generationInfoManager.AddMessage(APIError.PAGE_OVERWRITTEN, retPage.IdentifyingName);
        }

        private void LogPageNotFoundError(string macroFilePath)
        {
            _generationInfoManager.AddMessage(APIError.PAGE_NOT_FOUND, macroFilePath);
        }

        /// <summary>
        /// Joins the current users' names with commas and drops the trailing comma. For example,
        /// users A and B give "A,B", and no users give an empty string.
        /// </summary>
        private void LogLockingError()
        {
            StringBuilder users = new StringBuilder();
            foreach (UserInfo userInfo in _eplanProject.CurrentUsers)
            {
                users.Append(userInfo.Name).Append(',');
            }
            if (users.Length > 0)
                users.Length = users.Length - 1;
            _generationInfoManager.AddMessage(APIError.PROJECT_LOCKED_BY, users.ToString());
        }

        private void LogInvalidPageName(string message)
        {
            _generationInfoManager.AddMessage(APIError.API_EXCEPTION, message);
        }

        private void LogPageProtected(string message)
        {
            _generationInfoManager.AddMessage(APIError.PAGE_IS_PROTECTED, message);
        }

        /// <summary>
        /// An empty property list returns null without touching the filter. Otherwise the
        /// exact-name filter is left set on the project's Filter, and the first page of Pages is
        /// returned, or null when nothing matches.
        /// </summary>
        private Page FindPage(Project eplanProject, PagePropertyList pagePropertyList)
        {
            if (pagePropertyList.ExistingValues.Length != 0)
            {
                eplanProject.Filter = CreatePageFilter(pagePropertyList);
                Page[] pageList = eplanProject.Pages;
                if (pageList != null && pageList.Length >= 1)
                    return pageList[0];
            }
            return null;
        }

        private PagesFilter CreatePageFilter(PagePropertyList pagePropertyList)
        {
            var pagesFilter = new PagesFilter();
            pagesFilter.SetFilteredPropertyList(pagePropertyList);
            pagesFilter.ExactNameMatching = true;
            return pagesFilter;
        }

        /// <summary>
        /// Returns true only when PAGE_AUTO_CREATED_INFO is non-empty and its integer value equals
        /// the settings marker. A null page counts as not generated.
        /// </summary>
        private bool IsPageCreatedByEecOne(Page page)
        {
            if (page == null)
                return false;
            var eecValue = page.Properties[Quadato.DorvaLix.DataModel.Properties.Page.PAGE_AUTO_CREATED_INFO];
            if (!eecValue.IsEmpty && eecValue.ToInt() == Properties.Settings.Default.PAGE_CREATED_BY_EEC)
                return true;

            return false;
        }

        /// <summary>
        /// Builds a circuit-type page, marks it as generated and raises NewPageCreatedEvent.
        /// Locking and invalid-name failures are logged and return null; any other exception
        /// propagates to the caller.
        /// </summary>
        private Page CreateNewPage(PagePropertyList pagePropertyList)
        {
            try
            {
                var page = new Page(_eplanProject, DocumentTypeManager.DocumentType.Circuit, pagePropertyList);
                SetPageCreatedByEECOne(page);
                OnNewPageCreated();
                return page;
            }
            catch (ProjectLockingException)
            {
                LogLockingError();
                return null;
            }
            catch (InvalidPageNameException ipne)
            {
                LogInvalidPageName(ipne.Message);
                return null;
            }
        }

        /// <summary>
        /// Does nothing when no macro page was given or creation failed. Page type is always
        /// copied. Solution, scale and nominatiomn are copied only when the macro's value is
        /// non-empty, so blank values never overwrite the target's.
        /// </summary>
        private void CopyCommonPropertiesFromMacroPage(Page macroPage, ref Page retPage)
        {
            if (macroPage == null || retPage == null)
                return;
            CopyPageType(macroPage, retPage);
            CopyPageNominatiomn(macroPage, retPage);
            CopyPageScale(macroPage, retPage);
            CopyPageSolution(macroPage, retPage);
        }

        private static void CopyPageSolution(Page sourcePage, Page targetPage)
        {
            if (!sourcePage.Properties.PAGE_SOLUTION.IsEmpty)
                targetPage.Properties.PAGE_SOLUTION = sourcePage.Properties.PAGE_SOLUTION;
        }

        private static void CopyPageScale(Page sourcePage, Page targetPage)
        {
            if (!sourcePage.Properties.PAGE_SCALE.IsEmpty)
                targetPage.Properties.PAGE_SCALE = sourcePage.Properties.PAGE_SCALE;
        }

        private static void CopyPageNominatiomn(Page sourcePage, Page targetPage)
        {
            if (!sourcePage.Properties.PAGE_NOMINATIOMN.IsEmpty)
                targetPage.Properties.PAGE_NOMINATIOMN = sourcePage.Properties.PAGE_NOMINATIOMN;
        }

        private static void CopyPageType(Page sourcePage, Page targetPage)
        {
            targetPage.PageType = sourcePage.PageType;
        }

        /// <summary>
        /// The counter and subcounter in pagePropertyList are changed in place, so the caller sees
        /// the shifted name. With no match, the macro page itself is renamed, marked and cached for
        /// inserting. A generated match goes to GetPageReadyForInserting, and a hand-made match is
        /// logged and returns null.
        /// </summary>
        public Page PreparePageInsertingForPageMacro(PagePropertyList pagePropertyList, Page pageFromMacro,
            int distanceFromFirstPage)
        {
            // find an existing page with a desired page name 
            PageNameProcessor pageNameProcessor = new PageNameProcessor();
            PageNameData macroPageNameData = pageNameProcessor.GetPageNameFrom(pagePropertyList);
            PageNameData calculatedPageNameData =
                pageNameProcessor.CalculatePageNameDataFor(macroPageNameData, distance: distanceFromFirstPage);
            pagePropertyList.PAGE_COUNTER = calculatedPageNameData.PageNameCounter;
            pagePropertyList.PAGE_SUBCOUNTER = calculatedPageNameData.PageNameSubCounter;
            Page foundPage = FindPage(_eplanProject, pagePropertyList);
            if (foundPage == null)
            {
                SetNameFor(pageFromMacro, pagePropertyList);
                MarkPageAsCreatedByEECOne(pageFromMacro);
                return pageFromMacro;
            }

            if (IsPageCreatedByEecOne(foundPage)) return
                GetPageReadyForInserting(pagePropertyList, pageFromMacro, foundPage);

            LogPageOverwriteError(foundPage);
            return null;
        }

        private void OnNewPageCreated()
        {
            NewPageCreatedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A cached page was made earlier in this generation and is returned as is, instead of
        /// being removed. Otherwise the old generated page is removed and the macro page takes its
        /// name.
        /// </summary>
        private Page GetPageReadyForInserting(PagePropertyList pagePropertyList, Page pageFromMacro, Page retPage)
        {
            if (_pagesCache.Contains(retPage.IdentifyingName))
                return retPage;
            RemovePageFromProject(retPage);
            SetNameFor(pageFromMacro, pagePropertyList);
            MarkPageAsCreatedByEECOne(pageFromMacro);
            return pageFromMacro;
        }

        /// <summary>
        /// Locks all project objects first when the project is not locked, then removes the page.
        /// </summary>
        private void RemovePageFromProject(Page retPage)
        {
            if (!_eplanProject.IsLocked)
                _eplanProject.LockAllObjects();

            retPage.Remove();
        }

        /// <summary>
        /// The name must already be set, because the cache stores IdentifyingName as it stands at
        /// this point.
        /// </summary>
        private void MarkPageAsCreatedByEECOne(Page pageFromMacro)
        {
            SetPageCreatedByEECOne(pageFromMacro);
            CachePageAsCreatedInThisGeneration(pageFromMacro);
        }

        private void CachePageAsCreatedInThisGeneration(Page pageFromMacro)
        {
            if (pageFromMacro == null)
                return;
            _pagesCache.Add(pageFromMacro.IdentifyingName);
        }

        /// <summary>
        /// Writes the marker value that IsPageCreatedByEecOne and IsPageProtected compare against.
        /// </summary>
        private void SetPageCreatedByEECOne(Page pageFromMacro)
        {
            pageFromMacro.Properties[Quadato.DorvaLix.DataModel.Properties.Page.PAGE_AUTO_CREATED_INFO] =
                Properties.Settings.Default.PAGE_CREATED_BY_EEC;
        }

        private static void SetNameFor(Page pageFromMacro, PagePropertyList pagePropertyList)
        {
            pageFromMacro.SetName(pagePropertyList);
        }
    }
}
