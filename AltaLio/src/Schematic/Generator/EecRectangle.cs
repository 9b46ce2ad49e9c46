/*
 * Immutable rectangle whose Y axis grows upward: Bottom is Top minus Height, so top 10 and height
 * 4 give bottom 6, and Right is Left plus Width.
 */
using System.Windows;

namespace AltaLio.Schematic.Generator;

public class EecRectangle
{

  public double Left { get; private set; }
  public double Top { get; private set; }
  public double Width { get; private set; }
  public double Height { get; private set; }

  public double Bottom { get; private set; }
  public double Right { get; private set; }

  public EecRectangle(double left, double top, double width, double height)
  {
    Left = left;
    Top = top;
    Width = width;
    Height = height;
    Right = left + width;
    Bottom = top - height;
  }
}
