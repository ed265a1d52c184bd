// Stand-in for the outside chart library Steema.TeeChart, which no registry serves. Written from
// what GARNOZA's MainForm.cs and MainForm.Designer.cs use of it: the pens, brushes, fonts and
// shadows that the chart's parts carry, and Graphics3D, the canvas that AfterDraw hands out.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Steema.TeeChart.Drawing
{
    public class ChartBrush
    {
        internal ChartBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ChartPen
    {
        internal ChartPen(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public DashStyle Style { get; set; } = DashStyle.Solid;

        public bool Visible { get; set; } = true;

        internal Pen CreatePen()
        {
            return new Pen(Color) { DashStyle = Style };
        }
    }

    public class ChartShadow
    {
        public bool Visible { get; set; }
    }

    public class ChartFont
    {
        private float size = 8F;

        internal ChartFont(Color color)
        {
            Brush = new ChartBrush(color);
        }

        public ChartBrush Brush { get; }

        /// <summary>The text colour; the same as Brush.Color.</summary>
        public Color Color
        {
            get { return Brush.Color; }
            set { Brush.Color = value; }
        }

        public bool Bold { get; set; }

        public ChartShadow Shadow { get; } = new ChartShadow();

        /// <summary>The size in points; the same as SizeFloat, rounded.</summary>
        public int Size
        {
            get { return (int)System.Math.Round(size); }
            set { size = value; }
        }

        public float SizeFloat
        {
            get { return size; }
            set { size = value; }
        }

        public GraphicsUnit Unit { get; set; } = GraphicsUnit.World;

        internal Font CreateFont()
        {
            return new Font(FontFamily.GenericSansSerif, size, Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point);
        }
    }

    /// <summary>
    /// The canvas of one drawing of the chart, as handed to AfterDraw: text in Font's colour and
    /// size, at pixel positions of the chart.
    /// </summary>
    public class Graphics3D
    {
        private readonly Graphics graphics;

        internal Graphics3D(Graphics graphics)
        {
            this.graphics = graphics;
        }

        public ChartFont Font { get; } = new ChartFont(Color.Black);

        public float TextWidth(string text)
        {
            using (Font font = Font.CreateFont())
                return graphics.MeasureString(text, font).Width;
        }

        public float TextHeight(string text)
        {
            using (Font font = Font.CreateFont())
                return graphics.MeasureString(text, font).Height;
        }

        public void TextOut(int x, int y, string text)
        {
            using (Font font = Font.CreateFont())
            using (Brush brush = new SolidBrush(Font.Color))
                graphics.DrawString(text, font, brush, x, y);
        }
    }
}
