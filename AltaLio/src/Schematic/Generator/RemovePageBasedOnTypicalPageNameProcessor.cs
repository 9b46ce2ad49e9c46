/*
 * Deletes the pages named by a page structure whose name ends in the removal marker. Process
 * strips the marker from PageName in place. It then uses macro-based removal in
 * ProjectPagesAssistance when the structure is a zero page or the macro path ends in ".emp", and
 * the substituted path exists on disk. In every other case it removes a single page by name.
 */
using System;
using Quadato.DorvaLix.Base;
using AltaLio.Schematic.Serializers;
using System.IO;

namespace AltaLio.Schematic.Generator
{
    internal class RemovePageBasedOnTypicalPageNameProcessor : ITypicalInstructionProcessor
    {
        private PageStructureType _pageStructure;
        private ProjectPagesAssistance _projectPagesAssistance;
        private string _macroFilePath;
        private readonly bool _deleteOnlyAutomaticalyGeneratedPages;
        /// <summary>
        /// Trailing marker that IsPageMarkedForRemoval tests for and Process trims away.
        /// </summary>
        private static readonly string RemovePageMarker = "!";
        private static readonly string PageMacroExtension = ".emp";

        public RemovePageBasedOnTypicalPageNameProcessor(PageStructureType pageStructure, ProjectPagesAssistance projectPagesAssistance, string macroFilePath, bool deleteOnlyAutomaticalyGeneratedPages = false)
        {
            _pageStructure = pageStructure;
            _projectPagesAssistance = projectPagesAssistance;
            _macroFilePath = macroFilePath;
            _deleteOnlyAutomaticalyGeneratedPages = deleteOnlyAutomaticalyGeneratedPages;
        }
        public string ActionText()
        {
            return string.Format(ResourcesUtilities.Strings.IDS_EECONE_ACTION_TEXT_REMOVE_PAGE, _pageStructure.PageName);
        }

        public void Process()
        {
            var pageRemoved = _pageStructure.PageName;
            // TrimEnd drops every trailing "!", so "A!!" becomes "A". This changes the shared
            // PageStructureType, so ActionText called after Process shows the trimmed name.
            _pageStructure.PageName = pageRemoved.TrimEnd(RemovePageMarker.ToCharArray());

            // The existence check uses PathMap.SubstitutePath, while RemoveMacroPages receives the
            // path as given.
            if ((_pageStructure.IsZeroPage || _macroFilePath.EndsWith(PageMacroExtension, true, System.Globalization.CultureInfo.InvariantCulture)) && File.Exists(PathMap.SubstitutePath(_macroFilePath)))
            {
                _projectPagesAssistance.RemoveMacroPages(_pageStructure, _macroFilePath, _deleteOnlyAutomaticalyGeneratedPages);
            }
            else
            {
                _projectPagesAssistance.RemovePage(_pageStructure, _deleteOnlyAutomaticalyGeneratedPages);
            }
        }

        public static bool IsPageMarkedForRemoval(string pageName)
        {
            var markedForRemoval = false;
            if (pageName.EndsWith(RemovePageMarker))
                markedForRemoval = true;
            return markedForRemoval;
        }
    }
}
