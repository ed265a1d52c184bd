// Replacement for the outside library SmartMathLibrary, which no registry serves: the list of
// points that CubicSplineInterpolation is built from, written from what GARNOZA uses of it.
using System.Collections.Generic;

namespace SmartMathLibrary
{
    public class Point2DCollection
    {
        private readonly List<Point2D> points = new List<Point2D>();

        public void Add(Point2D point)
        {
            points.Add(point);
        }

        public void Clear()
        {
            points.Clear();
        }

        internal IList<Point2D> Points
        {
            get { return points; }
        }
    }
}
