// Replacement for the outside library SmartMathLibrary, which no registry serves: a point in the
// plane, written from what the program GARNOZA uses of it. It is a class because callers change
// the X of a point that is already held in a list.
namespace SmartMathLibrary
{
    public class Point2D
    {
        public Point2D()
        {
        }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
