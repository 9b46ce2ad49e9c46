// Host stand-in (not the real platform): the graphical objects an add-in creates in a project and places on pages (017).
using System.Collections.Generic;
using Quadato.DorvaLix.Base;

namespace Quadato.DorvaLix.DataModel.Graphics
{
    /// <summary>The pen a graphical object is drawn with.</summary>
    public partial class Pen
    {
        public short ColorId { get; set; }
        public double Width { get; set; }
    }

    /// <summary>A graphical object drawn with a pen.</summary>
    public partial class GraphicalPlacement : Placement
    {
        public Pen Pen { get; set; } = new Pen();

        /// <summary>Creates the object in the project without placing it on a page.</summary>
        public void CreateTransient(Project project)
        {
        }
    }

    public partial class Text : Placement
    {
        public enum JustificationType { TopLeft, TopCenter, TopRight, CenterLeft, Center, CenterRight, BottomLeft, BottomCenter, BottomRight }

        public double Height { get; set; }
        public double Rotation { get; set; }
        public short TextColorId { get; set; }
        public JustificationType Justification { get; set; }

        public void CreateTransient(Project project, string strText, double dHeight)
        {
            Contents = strText;
            Height = dHeight;
        }
    }

    public partial class PolyLine : GraphicalPlacement
    {
        public List<PointD> Points { get; } = new List<PointD>();
        public bool Closed { get; set; }

        public void SetPointAt(int nIndex, ref PointD point)
        {
            if (nIndex < Points.Count)
                Points[nIndex] = point;
            else
                Points.Add(point);
        }
    }

    public partial class Arc : GraphicalPlacement
    {
        public void SetCircle(PointD center, double dRadius)
        {
            Location = center;
        }
    }

    public partial class Rectangle : GraphicalPlacement
    {
        public PointD EndPoint { get; set; }

        public void SetArea(PointD start, PointD end)
        {
            Location = start;
            EndPoint = end;
        }
    }

    public partial class Line : GraphicalPlacement
    {
        public PointD StartPoint { get { return Location; } set { Location = value; } }
        public PointD EndPoint { get; set; }
    }

    public partial class Image : Rectangle
    {
        public int DrawingOrder { get; set; }
    }
}
