// Stand-in for NGraphics: the points, rectangles, colours, pens, brushes, canvas and SVG reader the app uses; drawing goes nowhere.
using System.IO;
using System.Xml.Linq;

namespace NGraphics
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }

    public struct Color
    {
        public Color(double red, double green, double blue, double alpha)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        public double Red { get; }
        public double Green { get; }
        public double Blue { get; }
        public double Alpha { get; }
    }

    public class Pen
    {
        public Pen(Color color, double width)
        {
            Color = color;
            Width = width;
        }

        public Color Color { get; }
        public double Width { get; }
    }

    public abstract class Brush
    {
    }

    public class SolidBrush : Brush
    {
        public SolidBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public interface ICanvas
    {
        void DrawEllipse(Rect frame, Pen pen = null, Brush brush = null);
    }

    /// <summary>
    /// A parsed SVG document.
    /// </summary>
    public class Graphic
    {
        public Graphic(XDocument svg)
        {
            Svg = svg;
        }

        public XDocument Svg { get; }
    }

    public class SvgReader
    {
        public SvgReader(TextReader reader, double pixelsPerInch)
        {
            // The pixelsPerInch argument is ignored and the SVG is only loaded as XML, unlike the
            // NGraphics reader, which parses it into drawable elements.
            Graphic = new Graphic(XDocument.Load(reader));
        }

        public Graphic Graphic { get; }
    }
}
