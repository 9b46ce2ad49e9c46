/*
 * The small arrow drawn on a sorted list column's header, pointing up or down with the direction.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace eDownloadManager
{
    public class SortAdorner : Adorner
    {
        /// <summary>
        /// Both shapes are 7 units wide and 4 high. The ascending one has its apex at the top, and
        /// the descending one is the same triangle with its apex at the bottom.
        /// </summary>
        private static readonly Geometry m_gAscending = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static readonly Geometry m_gDescending = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public ListSortDirection Direction { get; private set; }

        public SortAdorner(UIElement element, ListSortDirection direction) : base(element)
        {
            Direction = direction;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Headers narrower than 20 units get no arrow at all.
            if (AdornedElement.RenderSize.Width < 20)
                return;
            // Puts the arrow 15 units from the right edge and roughly centres it vertically. A
            // 100×25 header gives an offset of (85, 10). The Pop below removes this transform
            // again.
            drawingContext.PushTransform(new TranslateTransform(AdornedElement.RenderSize.Width - 15, (AdornedElement.RenderSize.Height - 5) / 2));
            drawingContext.DrawGeometry(Brushes.Black, null, Direction == ListSortDirection.Ascending ? m_gAscending : m_gDescending);
            drawingContext.Pop();
        }
    }
}
