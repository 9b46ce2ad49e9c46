// Host stand-in: inserting macros into pages and projects, coordinate conversion and reports (not the real platform).
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.MasterData;

namespace Quadato.DorvaLix.HEServices
{
    public partial class Insert
    {
        public enum MoveKind { Absolute = 0, Relative = 1 }

        public bool ArePlanningObjectsInserted { get; set; }

        /// <summary>Copies the macro's placements onto the page: Relative moves them by the point, Absolute puts the macro's
        /// location at the point. Nothing is inserted where a placement of the same kind already stands at the same spot.</summary>
        public StorableObject[] WindowMacro(WindowMacro oMacro, WindowMacro.Enums.RepresentationType repType, int nVariant, Page page, PointD point, MoveKind moveKind)
        {
            double dx = point.X - (moveKind == MoveKind.Absolute ? oMacro.Location.X : 0);
            double dy = point.Y - (moveKind == MoveKind.Absolute ? oMacro.Location.Y : 0);
            Placement[] copies = oMacro.Objects.Select(p => p.CopyMoved(dx, dy)).ToArray();
            if (copies.Any(c => page.AllPlacements.Any(p => p.GetType() == c.GetType() && p.Location.X == c.Location.X && p.Location.Y == c.Location.Y)))
                return new StorableObject[0];
            foreach (Placement copy in copies)
                page.Add(copy);
            return copies;
        }

        public StorableObject[] SymbolMacro(SymbolMacro oMacro, WindowMacro.Enums.RepresentationType repType, int nVariant, Page page, PointD point,
            MoveKind moveKind, WindowMacro.Enums.NumerationMode numerationMode)
        {
            return WindowMacro(oMacro, repType, nVariant, page, point, moveKind);
        }

        /// <summary>Adds the macro's pages to the project; a page whose name is taken throws NameConflictException.</summary>
        public StorableObject[] PageMacro(PageMacro oMacro, PagePropertyList pagePropertyList, Project project, bool bRenumber)
        {
            Page conflict = oMacro.Pages.FirstOrDefault(m => project.m_pages.Any(p => p.Name == m.Name));
            if (conflict != null)
                throw new NameConflictException("Page exists: " + conflict.Name);
            Page[] pages = oMacro.Pages;
            foreach (Page page in pages)
            {
                page.Remove();
                page.m_owner = project.m_pages;
                project.m_pages.Add(page);
            }
            return pages;
        }
    }

    public partial class CoordinateService
    {
        public enum CoordinateSystems { DWG_HE = 0, Page = 1 }

        /// <summary>The stand-in's pages use one coordinate system: the point is returned as it is.</summary>
        public PointD ConvertCoordinate(Page page, PointD point, CoordinateSystems target)
        {
            return point;
        }
    }

    public partial class Reports
    {
        /// <summary>The stand-in has no report templates: there is nothing to generate.</summary>
        public void GenerateProject(Project project)
        {
        }
    }
}
