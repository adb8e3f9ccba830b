// Stand-in for Telerik UI for WPF (Telerik.Windows.Diagrams.Core): geometry helpers and enumerable extensions the diagram code calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Diagrams.Core
{
    public static class Utils
    {
        public static Point Lerp(Point start, Point end, double amount)
        {
            return new Point(start.X + (end.X - start.X) * amount, start.Y + (end.Y - start.Y) * amount);
        }

        /// <summary>Samples a cubic Bezier curve (4 control points) into the given number of points.</summary>
        public static IEnumerable<Point> ApproximateBezierCurve(Point[] points, int count)
        {
            for (int i = 0; i < count; i++)
            {
                double t = count == 1 ? 0 : (double)i / (count - 1), u = 1 - t;
                yield return new Point(
                    u * u * u * points[0].X + 3 * u * u * t * points[1].X + 3 * u * t * t * points[2].X + t * t * t * points[3].X,
                    u * u * u * points[0].Y + 3 * u * u * t * points[1].Y + 3 * u * t * t * points[2].Y + t * t * t * points[3].Y);
            }
        }
    }

    public static class DiagramExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items.ToList())
                action(item);
        }

        public static IEnumerable<IDiagramItem> DiagramItems(this IGraph graph)
        {
            return graph.Shapes.Cast<IDiagramItem>().Concat(graph.Connections);
        }

        public static bool IsEmpty(this Point point) => point.X == 0 && point.Y == 0 || double.IsNaN(point.X) || double.IsNaN(point.Y);

        public static Point Substract(this Point point, Point other) => new Point(point.X - other.X, point.Y - other.Y);

        public static double CenterX(this Rect rect) => rect.X + rect.Width / 2;
        public static double CenterY(this Rect rect) => rect.Y + rect.Height / 2;
        public static Point CenterLeft(this Rect rect) => new Point(rect.Left, rect.CenterY());
        public static Point CenterRight(this Rect rect) => new Point(rect.Right, rect.CenterY());
        public static Point CenterBottom(this Rect rect) => new Point(rect.CenterX(), rect.Bottom);

        public static Rect InflateRect(this Rect rect, double delta)
        {
            if (rect.IsEmpty) return rect;
            rect.Inflate(delta, delta);
            return rect;
        }

        /// <summary>Whether the point lies in the rectangle rotated by angle degrees about origin (relative 0..1).</summary>
        public static bool Contains(this Rect rect, Point point, Point origin, double angle)
        {
            if (angle == 0) return rect.Contains(point);
            var center = new Point(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);
            var rotate = new RotateTransform(-angle, center.X, center.Y);
            return rect.Contains(rotate.Transform(point));
        }

        public static bool IntersectsWith(this Rect rect, Point origin, Rect other, double angle)
        {
            if (angle == 0) return rect.IntersectsWith(other);
            var center = new Point(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);
            return new RotateTransform(angle, center.X, center.Y).TransformBounds(rect).IntersectsWith(other);
        }

        /// <summary>Whether any segment of the polyline crosses or lies in the rectangle.</summary>
        public static bool IntersectsLine(this Rect rect, IList<Point> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (rect.Contains(points[i])) return true;
                if (i == 0) continue;
                var segment = new LineGeometry(points[i - 1], points[i]);
                if (new RectangleGeometry(rect).FillContainsWithDetail(segment.GetWidenedPathGeometry(new Pen(Brushes.Black, 0.01))) != IntersectionDetail.Empty)
                    return true;
            }
            return false;
        }
    }
}
