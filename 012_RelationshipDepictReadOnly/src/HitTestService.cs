/*
 * Answers hit-test queries for a read-only diagram: which shapes, connections or items lie under
 * the mouse, under a point, near a point or inside a rectangle. Every query reads the shape and
 * connection collections of the graph passed to the constructor and considers only enabled,
 * visible items. Shapes of type OutlineNodeShape are tested against their GetSubjectBound
 * rectangle without rotation. Other shapes are tested against Bounds, rotated by RotationAngle
 * about RenderTransformOrigin. The point and rectangle queries feed each other: GetItemsNearPoint
 * combines the near-point shape search with the rectangle connection search.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    public class HitTestService : IHitTestService
    {
        private readonly IGraphInternal graph;

        internal HitTestService(IGraphInternal graph)
        {
            this.graph = graph;
        }

        protected IGraphInternal Graph
        {
            get
            {
                return graph;
            }
        }

        public IShape ShapeUnderMouse
        {
            get
            {
                // Picks the first match in the order of Graph.Shapes, not the highest ZIndex, so
                // overlapping shapes that both report mouse-over resolve by collection order.
                return Graph.Shapes.FirstOrDefault(x => x.IsMouseOver && x.IsEnabled && x.Visibility == Visibility.Visible);
            }
        }

        public IDiagramItem ItemUnderMouse
        {
            get
            {
                return Graph.DiagramItems().FirstOrDefault(x => x.IsMouseOver && x.IsEnabled && x.Visibility == Visibility.Visible);
            }
        }

        public IEnumerable<IShape> GetTopShapesUnderPoint(Point point)
        {
            // The first branch accepts an outline shape only by its subject rectangle. The second
            // branch excludes outline shapes, so an outline shape that misses its subject
            // rectangle is rejected.
            var shapes = Graph.Shapes.Where(x =>
                {
                    if (x.IsEnabled && x.Visibility == Visibility.Visible)
                    {
                        var outline = x as OutlineNodeShape;
                        if (outline != null)
                        {
                            if (outline.GetSubjectBound.Contains(point))
                            {
                                return true;
                            }
                        }
                    }
                    if (!(x is OutlineNodeShape) && x.IsEnabled && x.Visibility == Visibility.Visible)
                    {
                        return x.Bounds.Contains(point, x.RenderTransformOrigin, x.RotationAngle);
                    }
                    return false;
                });


            // Materialised so the filter runs once instead of again for Any, Max and the final
            // Where.
            var shapesArray = shapes as IShape[] ?? shapes.ToArray();
            if (!shapesArray.Any())
            {
                return shapesArray;
            }

            var maxZIndex = shapesArray.Max(s => s.ZIndex);

            // Ties are kept. For example, hits with ZIndex 1, 3 and 3 return both shapes at 3.
            return shapesArray.Where(s => s.ZIndex == maxZIndex);
        }

        public IEnumerable<IShape> GetShapesNearPoint(Point point, double delta)
        {
            return Graph.Shapes.Where(x =>
            {
                if (x.IsEnabled && x.Visibility == Visibility.Visible)
                {
                    var outline = x as OutlineNodeShape;

                    // Delta inflates the tested rectangle, so a shape counts as near when the
                    // point lies within delta of its bounds.
                    return ((outline != null && outline.GetSubjectBound.InflateRect(delta).Contains(point)) ||
                            !(x is OutlineNodeShape) &&
                            x.Bounds.InflateRect(delta).Contains(point, x.RenderTransformOrigin, x.RotationAngle));
                }
                return false;
            });
        }

        public IEnumerable<IDiagramItem> GetItemsNearPoint(Point point, double delta)
        {
            List<IDiagramItem> result = new List<IDiagramItem>();

            result.AddRange(GetShapesNearPoint(point, delta));

            // Connections are tested with a square of side delta centred on the point. For
            // example, point (100,100) and delta 10 give the square (95,95) to (105,105), a
            // tighter reach than the shape test.
            var halfDelta = delta / 2;
            result.AddRange(GetConnectionsUnderRect(new Rect(new Point(point.X - halfDelta, point.Y - halfDelta), new Point(point.X + halfDelta, point.Y + halfDelta))));

            return result;
        }

        public IDiagramItem GetTopItemNearPoint(Point point, double delta)
        {
            // OrderBy is stable and LastOrDefault takes the end. Among equal ZIndex values the
            // later item wins, and connections are added after shapes. The result is null when
            // nothing is near.
            return GetItemsNearPoint(point, delta).OrderBy(x => x.ZIndex).LastOrDefault();
        }

        public IEnumerable<IShape> GetShapesUnderRect(Rect rect)
        {
            // In Full mode a shape must lie entirely inside the rectangle. Otherwise any overlap
            // with the rotated bounds is enough.
            if (Graph.RectSelectionMode == RectSelectionMode.Full)
            {
                return Graph.Shapes.Where(x =>
                 {
                     if (x.IsEnabled && x.Visibility == Visibility.Visible)
                     {
                         var outline = x as OutlineNodeShape;
                         // GetActualBounds(true) supplies the bounds compared for full containment
                         // of ordinary shapes.
                         return (outline != null && rect.Contains(outline.GetSubjectBound)) ||
                                (!(x is OutlineNodeShape) && rect.Contains(x.GetActualBounds(true)));
                     }

                     return false;
                 });
            }
            return Graph.Shapes.Where(x =>
            {
                if (x.IsEnabled && x.Visibility == Visibility.Visible)
                {
                    var outline = x as OutlineNodeShape;
                    // Even in overlap mode, an outline shape still needs its whole subject
                    // rectangle inside the selection.
                    return  ((outline != null && rect.Contains(outline.GetSubjectBound)) ||
                            !(x is OutlineNodeShape) &&
                            x.Bounds.IntersectsWith(x.RenderTransformOrigin, rect, x.RotationAngle));
                }
                return false;
            });
        }

        public IEnumerable<IConnection> GetConnectionsUnderRect(Rect rect)
        {
            var result = new List<IConnection>();

            foreach (var connection in Graph.Connections.Where(connection => connection.Visibility == Visibility.Visible && connection.IsEnabled))
            {
                // A connection whose bounds lie wholly inside the rectangle is accepted without
                // examining its route.
                if (rect.Contains(connection.Bounds))
                {
                    result.Add(connection);
                    continue;
                }

                IEnumerable<Point> approximated;

                switch (connection.ConnectionType)
                {
                    case ConnectionType.Spline:
                        var pathGeometry = connection.Geometry as PathGeometry;
                        if (!pathGeometry.Figures.Any())
                        {
                            return result;
                        }

                        // The route is built from the first figure's start point followed by the
                        // points of the first PolyLineSegment in the last figure. If there is
                        // none, the end point alone is used.
                        var routeSegments = pathGeometry.Figures[pathGeometry.Figures.Count - 1].Segments.OfType<PolyLineSegment>().ToArray();

                        PointCollection points;
                        if (!routeSegments.Any())
                        {
                            points = new PointCollection();
                            points.Add(connection.EndPoint);
                        }
                        else
                        {
                            points = routeSegments.First().Points;
                        }

                        var routePoints = points.Clone().ToList();
                        routePoints.Insert(0, pathGeometry.Figures[0].StartPoint);

                        // The rectangle is shifted by the connection's Position before testing.
                        // This compares it against route points in the connection's own
                        // coordinates.
                        if (new Rect(rect.X - connection.Position.X, rect.Y - connection.Position.Y, rect.Width, rect.Height).IntersectsLine(routePoints))
                        {
                            result.Add(connection);
                        }

                        break;
                    case ConnectionType.Polyline:

                        // The polyline is tested as start point, then every intermediate
                        // connection point, then end point.
                        var points2 = new List<Point>(connection.ConnectionPoints);
                        points2.Insert(0, connection.StartPoint);
                        points2.Add(connection.EndPoint);
                        if (!rect.Contains(connection.Bounds) && !rect.IntersectsLine(points2))
                        {
                            continue;
                        }

                        result.Add(connection);

                        break;
                    case ConnectionType.Bezier:

                        // The curve is sampled into 30-step line pieces. Control points are
                        // interpolated by BezierTension between each end and its matching
                        // connection point. This expects at least two connection points.
                        approximated = Utils.ApproximateBezierCurve(new[]
                            {
                                connection.StartPoint,
                                Utils.Lerp(connection.StartPoint, connection.ConnectionPoints[0], connection.BezierTension),
                                Utils.Lerp(connection.EndPoint, connection.ConnectionPoints[1], connection.BezierTension),
                                connection.EndPoint
                            }, 30);
                        if (rect.IntersectsLine(approximated.ToList()))
                        {
                            result.Add(connection);
                        }

                        break;
                }
            }

            return result;
        }

        public IEnumerable<IDiagramItem> GetItemsUnderRect(Rect rect)
        {
            // Union removes items returned by both searches, using their default equality.
            return GetShapesUnderRect(rect).Cast<IDiagramItem>().Union(GetConnectionsUnderRect(rect));
        }
    }
}
