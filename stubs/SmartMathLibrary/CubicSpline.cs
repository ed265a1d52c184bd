// Replacement for the outside library SmartMathLibrary, which no registry serves. It hands the
// work to a MathNet.Numerics natural cubic spline; a spline made with new CubicSpline() has no
// points and gives 0 everywhere.
namespace SmartMathLibrary
{
    public class CubicSpline
    {
        private readonly MathNet.Numerics.Interpolation.CubicSpline spline;

        public CubicSpline()
        {
        }

        internal CubicSpline(MathNet.Numerics.Interpolation.CubicSpline spline)
        {
            this.spline = spline;
        }

        /// <summary>
        /// The value of the spline at x; 0 when the spline has no points.
        /// </summary>
        public double SolveAt(double x)
        {
            if (spline == null)
                return 0;
            return spline.Interpolate(x);
        }
    }
}
