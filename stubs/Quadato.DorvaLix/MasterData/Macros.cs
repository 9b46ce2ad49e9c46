// Host stand-in: window, symbol and page macros read from a small XML macro file, and plot frames (not the real platform).
// Window/symbol macro: <Macro x y width height [refX refY]> with optional <Page .../> (the macro page's properties, attributes
// named after Properties.Page ids), then placements, or one <Variant x y width height> per variant holding them.
// Page macro: <Macro> with <Page ...> elements, each holding its placements.
// Placements: <Text x y contents/>, <PlaceHolder x y name variables="A,B" generator="1" deleteAfter="1"><Record name A="v"/></PlaceHolder>.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel.Graphics;

namespace Quadato.DorvaLix.DataModel.MasterData
{
    public partial class WindowMacro
    {
        public partial class Enums
        {
            public enum RepresentationType { Default = 0, SingleLine = 1, Multiline = 2, PairCrossReference = 3, Overview = 4, Graphics = 5 }
            public enum NumerationMode { None = 0, AsTemplate = 1, Number = 2 }
        }

        public Page Page { get; private set; }
        public Placement[] Objects { get; private set; }
        public PointD Location { get; private set; }
        public PointD Size { get; private set; }
        public bool HasReferencePoint { get; private set; }
        public PointD ReferencePoint { get; private set; }

        public void Open(string strFile, Project project)
        {
            Open(strFile, project, Enums.RepresentationType.Default, 0);
        }

        public void Open(string strFile, Project project, Enums.RepresentationType repType, int variant)
        {
            XElement root = XDocument.Load(strFile).Root;
            List<XElement> variants = root.Elements("Variant").ToList();
            if (variants.Count == 0)
                variants.Add(root);
            if (variant < 0 || variant >= variants.Count)
                throw new DataModelException("Variant " + variant + " not found in " + strFile);
            XElement data = variants[variant];
            Page = MacroFile.ReadPage(root.Element("Page") ?? new XElement("Page"));
            Page.MacroRepresentationType = repType;
            Objects = MacroFile.ReadPlacements(data);
            Location = new PointD(MacroFile.Number(data, "x"), MacroFile.Number(data, "y"));
            Size = new PointD(MacroFile.Number(data, "width"), MacroFile.Number(data, "height"));
            HasReferencePoint = data.Attribute("refX") != null;
            ReferencePoint = new PointD(MacroFile.Number(data, "refX"), MacroFile.Number(data, "refY"));
        }

        /// <summary>The reference point of a macro without one: its location.</summary>
        public void CalculateReferencePoint(ref PointD referencePoint)
        {
            referencePoint = Location;
        }

        /// <summary>Makes a macro of the placements, based at the point, and writes it to the file.</summary>
        public void Create(string strFile, Enums.RepresentationType repType, int variant, Placement[] placements, MultiLangString name, PointD basePoint)
        {
            Page = new Page { MacroRepresentationType = repType };
            Objects = placements;
            Location = basePoint;
            new XElement("Macro", new XAttribute("x", basePoint.X), new XAttribute("y", basePoint.Y),
                placements.Select(p => new XElement(p.GetType().Name, new XAttribute("x", p.Location.X), new XAttribute("y", p.Location.Y)))).Save(strFile);
        }
    }

    public partial class SymbolMacro : WindowMacro
    {
    }

    public partial class PageMacro
    {
        internal readonly List<Page> m_pages = new List<Page>();

        public Page[] Pages { get { return m_pages.ToArray(); } }

        public void Open(string strFile, Project project)
        {
            m_pages.Clear();
            foreach (XElement element in XDocument.Load(strFile).Root.Elements("Page"))
            {
                Page page = MacroFile.ReadPage(element);
                page.m_owner = m_pages;
                m_pages.Add(page);
            }
        }
    }

    public partial class PlotFrame
    {
        public PlotFrame()
        {
            Name = "";
            Properties = new PlotFramePropertyList();
        }

        public string Name { get; set; }
        public PlotFramePropertyList Properties { get; private set; }
    }

    public partial class PlotFramePropertyList : PropertyList
    {
    }

    internal static class MacroFile
    {
        internal static double Number(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? 0 : double.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        internal static Page ReadPage(XElement element)
        {
            var page = new Page();
            foreach (XAttribute attribute in element.Attributes())
            {
                var field = typeof(Properties.Page).GetField(attribute.Name.LocalName);
                if (field != null)
                    page.Properties[(AnyPropertyId)field.GetValue(null)] = attribute.Value;
            }
            foreach (Placement placement in ReadPlacements(element))
                page.Add(placement);
            return page;
        }

        internal static Placement[] ReadPlacements(XElement parent)
        {
            var placements = new List<Placement>();
            foreach (XElement element in parent.Elements())
            {
                Placement placement;
                if (element.Name == "Text")
                    placement = new Text { Contents = (string)element.Attribute("contents") ?? "" };
                else if (element.Name == "PlaceHolder")
                    placement = ReadPlaceHolder(element);
                else
                    continue;
                placement.Location = new PointD(Number(element, "x"), Number(element, "y"));
                placements.Add(placement);
            }
            return placements.ToArray();
        }

        private static PlaceHolder ReadPlaceHolder(XElement element)
        {
            var placeHolder = new PlaceHolder
            {
                Name = (string)element.Attribute("name") ?? "",
                VariableNames = ((string)element.Attribute("variables") ?? "").Split(new[] { ',' }, global::System.StringSplitOptions.RemoveEmptyEntries)
            };
            placeHolder.Properties.PLACEHOLDER_USE_IN_COGINEER = (string)element.Attribute("generator") ?? "";
            placeHolder.Properties.PLACEHOLDER_DELETE_AFTER_USAGE_IN_COGINEER = (string)element.Attribute("deleteAfter") ?? "";
            foreach (XElement record in element.Elements("Record"))
            {
                string name = (string)record.Attribute("name");
                placeHolder.AddRecord(name);
                foreach (XAttribute value in record.Attributes().Where(a => a.Name != "name"))
                    placeHolder.set_Value(name, value.Name.LocalName, value.Value);
            }
            return placeHolder;
        }
    }
}
