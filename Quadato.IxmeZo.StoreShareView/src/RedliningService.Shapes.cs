/*
 * Turns dynamic redlining records into transient drawing objects of a project: closed and open
 * polylines, circles and rectangles. Each builder creates its object with CreateTransient and sets
 * its geometry from the record's numeric fields. It then reads the pen, styles it through
 * SetColorAndLineWidth with the scale, and assigns it back.
 */
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using System.Collections.Generic;


namespace Quadato.IxmeZo.StoreShareView
{
    partial class RedliningService
    {
        /// <summary>
        /// Takes its points from the record's own vertexes member and marks the shape closed.
        /// </summary>
        private PolyLine CreatePolygon(dynamic rlObject, Project project, double dScale)
        {
            var pline = new PolyLine();
            pline.CreateTransient(project);
            pline.Closed = true;
            int i = 0;
            // Points are set at consecutive indexes from zero, in the order the vertexes arrive.
            foreach (var vertex in rlObject.vertexes)
            {
                var point = new PointD((double)vertex.x, (double)vertex.y);
                pline.SetPointAt(i, ref point);
                i++;
            }
            var pen = pline.Pen;
            SetColorAndLineWidth(pen, rlObject, dScale);
            pline.Pen = pen;

            return pline;
        }

        /// <summary>
        /// Unlike CreatePolygon, this takes its points from a separate list; the record only
        /// supplies the styling.
        /// </summary>
        private PolyLine CreatePolyline(dynamic rlObject, List<object> vertexes, Project project, double dScale)
        {
            var pline = new PolyLine();
            pline.CreateTransient(project);
            pline.Closed = false;
            int i = 0;
            foreach (dynamic vertex in vertexes)
            {
                var point = new PointD((double)vertex.x, (double)vertex.y);
                pline.SetPointAt(i, ref point);
                i++;
            }
            var pen = pline.Pen;
            SetColorAndLineWidth(pen, rlObject, dScale);
            pline.Pen = pen;

            return pline;
        }

        private Arc CreateCircle(dynamic rlObject, dynamic vertex, Project project, double dScale)
        {
            var arc = new Arc();
            arc.CreateTransient(project);

            var pen = arc.Pen;
            SetColorAndLineWidth(pen, rlObject, dScale);
            arc.Pen = pen;

            var center = new PointD((double)vertex.x, (double)vertex.y);
            // The radius is half the pen width after styling, so the circle is a dot as wide as
            // the line. A styled width of 4 gives radius 2.
            var radius = pen.Width / 2;
            arc.SetCircle(center, radius);

            return arc;
        }

        private Rectangle CreateRectangle(dynamic rlObject, Project project, double dScale)
        {
            var rect = new Rectangle();
            rect.CreateTransient(project);

            var point1 = new PointD((double)rlObject.x, (double)rlObject.y);
            // The second corner is offset by width and height. For example, x 10, y 5, width 20
            // and height 8 give (30, 13).
            var point2 = new PointD((double)point1.X + (double)rlObject.width, (double)point1.Y + (double)rlObject.height);

            rect.SetArea(point1, point2);

            var pen = rect.Pen;
            SetColorAndLineWidth(pen, rlObject, dScale);
            rect.Pen = pen;

            return rect;
        }
    }
}
