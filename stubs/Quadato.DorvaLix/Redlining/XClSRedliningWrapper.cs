// Host stand-in (not the real platform): the host's redlining layer. Redlining placements are put on the pages of the
// open in-memory projects and taken off them again; those of hidden annotations are kept aside, off the pages (017).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using PageIds = Quadato.DorvaLix.DataModel.Properties.Page;

namespace Eplan.Redlining
{
    public static class XClSRedliningWrapper
    {
        private static readonly List<KeyValuePair<Page, Placement>> s_placements = new List<KeyValuePair<Page, Placement>>();
        private static readonly List<KeyValuePair<Page, Placement>> s_additional = new List<KeyValuePair<Page, Placement>>();
        private static readonly Dictionary<string, List<Placement>> s_hidden = new Dictionary<string, List<Placement>>();

        /// <summary>The hidden annotation's placements kept for the page; null when there are none.</summary>
        public static List<Placement> GetPlacementsForHiddenRedlining(uint databaseId, string id, string pageName)
        {
            lock (s_placements)
                return s_hidden.TryGetValue(databaseId + "/" + id + "/" + pageName, out List<Placement> placements) ? placements : null;
        }

        public static void RemovePlacements(Project project)
        {
            lock (s_placements)
            {
                foreach (var entry in s_placements.Concat(s_additional).Where(e => project.m_pages.Contains(e.Key)))
                    entry.Value.Remove();
                s_placements.RemoveAll(e => project.m_pages.Contains(e.Key));
                s_additional.RemoveAll(e => project.m_pages.Contains(e.Key));
                foreach (string key in s_hidden.Keys.Where(k => k.StartsWith(project.DatabaseIdentifier + "/")).ToList())
                    s_hidden.Remove(key);
            }
        }

        /// <summary>Puts the redlining placements on their pages or takes them off; database id 0: of every project.</summary>
        public static void ShowPlacements(bool bShow, uint databaseId)
        {
            lock (s_placements)
            {
                foreach (var entry in s_placements.Where(e => databaseId == 0 || e.Key.Project?.DatabaseIdentifier == databaseId))
                {
                    if (!bShow)
                        entry.Value.Remove();
                    else if (entry.Value.Page == null)
                        entry.Key.Add(entry.Value);
                }
            }
        }

        /// <summary>False: the stand-in's redlining texts keep the size given, whatever the page's scale.</summary>
        public static bool IsScaleConsidered(uint databaseId)
        {
            return false;
        }

        /// <summary>The page's scale (PAGE_SCALE, 1 when empty).</summary>
        public static double GetPageScale(uint databaseId, string pageName)
        {
            PropertyValue scale = GetPage(databaseId, pageName).Properties[PageIds.PAGE_SCALE];
            return scale.IsEmpty ? 1.0 : double.Parse(scale.ToString(), CultureInfo.InvariantCulture);
        }

        public static void SetPlacements(uint databaseId, string pageName, List<Placement> placements)
        {
            Page page = GetPage(databaseId, pageName);
            lock (s_placements)
            {
                foreach (Placement placement in placements)
                {
                    page.Add(placement);
                    s_placements.Add(new KeyValuePair<Page, Placement>(page, placement));
                }
            }
        }

        public static void SetPlacementsForHiddenRedlining(uint databaseId, string id, string pageName, List<Placement> placements)
        {
            GetPage(databaseId, pageName);
            lock (s_placements)
                s_hidden[databaseId + "/" + id + "/" + pageName] = placements;
        }

        /// <summary>Opens the page in the editor with the annotation's placements shown on it.</summary>
        public static void OpenPage(uint databaseId, string pageName, string id, List<Placement> placements)
        {
            ClearAdditionalPlacements(databaseId);
            Page page = GetPage(databaseId, pageName);
            lock (s_placements)
            {
                foreach (Placement placement in placements)
                {
                    page.Add(placement);
                    s_additional.Add(new KeyValuePair<Page, Placement>(page, placement));
                }
            }
            SelectionSet.Open(page, false);
        }

        public static void ClearAdditionalPlacements(uint databaseId)
        {
            lock (s_placements)
            {
                foreach (var entry in s_additional.Where(e => e.Key.Project?.DatabaseIdentifier == databaseId))
                    entry.Value.Remove();
                s_additional.RemoveAll(e => e.Value.Page == null);
            }
        }

        /// <summary>The stand-in has no view to redraw: only checks that the page exists.</summary>
        public static void RedrawPage(uint databaseId, string pageName)
        {
            GetPage(databaseId, pageName);
        }

        public static void SetImageFileName(Image image, string fileName)
        {
        }

        private static Page GetPage(uint databaseId, string pageName)
        {
            Project project = new ProjectManager().OpenProjects.FirstOrDefault(p => p.DatabaseIdentifier == databaseId);
            Page page = project?.m_pages.FirstOrDefault(p => p.Name == pageName);
            if (page == null)
                throw new DataModelException("Page not found: " + pageName);
            return page;
        }
    }
}
