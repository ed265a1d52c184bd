// Replacement for the outside library SmartMathLibrary, which no registry serves. It hands the
// work to MathNet.Numerics: Interpolate() builds a natural cubic spline through the points as
// they are at that moment.
using System.Linq;

namespace SmartMathLibrary
{
    public class CubicSplineInterpolation
    {
        private readonly Point2DCollection points;

        public CubicSplineInterpolation(Point2DCollection points)
        {
            this.points = points;
        }

        public CubicSpline Interpolate()
        {
            double[] x = points.Points.Select(p => p.X).ToArray();
            double[] y = points.Points.Select(p => p.Y).ToArray();
            return new CubicSpline(MathNet.Numerics.Interpolation.CubicSpline.InterpolateNatural(x, y));
        }
    }
}
