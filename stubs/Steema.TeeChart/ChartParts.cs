// Stand-in for the outside chart library Steema.TeeChart, which no registry serves. Written from
// what GARNOZA's MainForm.cs and MainForm.Designer.cs use of it: the parts of a chart (titles,
// legend, walls, panel, 3D aspect, axes) as properties that keep what is set. TChart draws the
// panel, the titles, the bottom and left axes and the series from them.
using System;
using System.Drawing;
using Steema.TeeChart.Drawing;

namespace Steema.TeeChart
{
    public class ChartTitle
    {
        internal ChartTitle(Color fontColor)
        {
            Font = new ChartFont(fontColor);
        }

        public ChartFont Font { get; }

        public ChartShadow Shadow { get; } = new ChartShadow();

        internal System.Windows.Forms.Control Owner;
        private string[] lines = new string[0];

        public string[] Lines
        {
            get { return lines; }
            set { lines = value; Owner?.Invalidate(); }
        }

        /// <summary>The lines joined into one text; setting it makes it the only line.</summary>
        public string Text
        {
            get { return string.Join(Environment.NewLine, Lines); }
            set { Lines = new string[] { value }; }
        }
    }

    public class AxisTitle : ChartTitle
    {
        internal AxisTitle() : base(Color.Black)
        {
        }

        /// <summary>The title text; the same as Text.</summary>
        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    public class LegendTitle : ChartTitle
    {
        internal LegendTitle() : base(Color.Black)
        {
        }

        public ChartPen Pen { get; } = new ChartPen(Color.Black);
    }

    public class LegendSymbol
    {
        public bool Visible { get; set; } = true;
    }

    public class ChartLegend
    {
        public ChartBrush Brush { get; } = new ChartBrush(Color.White);

        public ChartFont Font { get; } = new ChartFont(Color.Black);

        public LegendSymbol Symbol { get; } = new LegendSymbol();

        public LegendTitle Title { get; } = new LegendTitle();

        public bool Visible { get; set; } = true;
    }

    public class ChartWall
    {
        public bool AutoHide { get; set; }

        public ChartShadow Shadow { get; } = new ChartShadow();
    }

    public class ChartWalls
    {
        public ChartWall Back { get; } = new ChartWall();

        public ChartWall Bottom { get; } = new ChartWall();

        public ChartWall Left { get; } = new ChartWall();

        public ChartWall Right { get; } = new ChartWall();
    }

    public class ChartPanel
    {
        public ChartBrush Brush { get; } = new ChartBrush(Color.White);

        public ChartShadow Shadow { get; } = new ChartShadow();
    }

    public class ChartAspect
    {
        public float ElevationFloat { get; set; }

        public float RotationFloat { get; set; }

        public bool View3D { get; set; }
    }

    public class AxisGrid : ChartPen
    {
        internal AxisGrid() : base(Color.Gray)
        {
        }

        public double ZPosition { get; set; }
    }

    public class AxisLabels
    {
        public ChartFont Font { get; } = new ChartFont(Color.Black);

        public ChartShadow Shadow { get; } = new ChartShadow();
    }

    /// <summary>
    /// One axis. The chart draws the range Minimum..Maximum along it, with grid lines and labels
    /// every Increment (a rounder, wider step when Increment is 0 or its labels would overlap).
    /// </summary>
    public class ChartAxis
    {
        private readonly bool horizontal;
        private readonly System.Windows.Forms.Control owner;
        private int endPos;
        private double minimum, maximum, increment;
        private bool visible = true;

        internal ChartAxis(bool horizontal, System.Windows.Forms.Control owner)
        {
            this.horizontal = horizontal;
            this.owner = owner;
        }

        /// <summary>True when both ends are automatic; setting it sets both.</summary>
        public bool Automatic
        {
            get { return AutomaticMaximum && AutomaticMinimum; }
            set { AutomaticMaximum = value; AutomaticMinimum = value; }
        }

        public bool AutomaticMaximum { get; set; } = true;

        public bool AutomaticMinimum { get; set; } = true;

        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; owner.Invalidate(); }
        }

        public double Maximum
        {
            get { return maximum; }
            set { maximum = value; owner.Invalidate(); }
        }

        /// <summary>Pixels left free beyond the Minimum end of the axis.</summary>
        public int MinimumOffset { get; set; }

        /// <summary>Pixels left free beyond the Maximum end of the axis.</summary>
        public int MaximumOffset { get; set; }

        public double Increment
        {
            get { return increment; }
            set { increment = value; owner.Invalidate(); }
        }

        public int MinorTickCount { get; set; }

        public AxisGrid Grid { get; } = new AxisGrid();

        public ChartPen Ticks { get; } = new ChartPen(Color.Black);

        public ChartPen MinorTicks { get; } = new ChartPen(Color.Black);

        public AxisLabels Labels { get; } = new AxisLabels();

        public AxisTitle Title { get; } = new AxisTitle();

        public bool Visible
        {
            get { return visible; }
            set { visible = value; owner.Invalidate(); }
        }

        /// <summary>
        /// The pixel where the axis starts at its last drawing: the left end of a horizontal axis,
        /// the top end of a vertical one.
        /// </summary>
        public int IStartPos { get; private set; }

        internal void SetPosition(int startPos, int endPos)
        {
            IStartPos = startPos;
            this.endPos = endPos;
        }

        internal float CalcPosValueF(double value)
        {
            double range = Maximum - Minimum;
            if (range == 0)
                range = 1;
            double part = (value - Minimum) / range;
            double pos;
            if (horizontal)
                pos = IStartPos + MinimumOffset + part * (endPos - MaximumOffset - IStartPos - MinimumOffset);
            else
                pos = endPos - MinimumOffset - part * (endPos - MinimumOffset - IStartPos - MaximumOffset);
            return (float)Math.Max(-100000, Math.Min(100000, pos));
        }

        internal int CalcPosValue(double value)
        {
            return (int)Math.Round(CalcPosValueF(value));
        }

        /// <summary>The value at a pixel of the axis: the inverse of CalcPosValueF.</summary>
        internal double ValueAtPos(int pos)
        {
            double range = Maximum - Minimum;
            if (range == 0)
                range = 1;
            double part;
            if (horizontal)
                part = (pos - IStartPos - MinimumOffset) / (double)(endPos - MaximumOffset - IStartPos - MinimumOffset);
            else
                part = (endPos - MinimumOffset - pos) / (double)(endPos - MinimumOffset - IStartPos - MaximumOffset);
            return Minimum + part * range;
        }
    }

    public class ChartAxes
    {
        internal ChartAxes(System.Windows.Forms.Control owner)
        {
            Bottom = new ChartAxis(true, owner);
            Top = new ChartAxis(true, owner);
            Left = new ChartAxis(false, owner);
            Right = new ChartAxis(false, owner);
            Depth = new ChartAxis(false, owner);
            DepthTop = new ChartAxis(false, owner);
        }

        public ChartAxis Bottom { get; }

        public ChartAxis Top { get; }

        public ChartAxis Left { get; }

        public ChartAxis Right { get; }

        public ChartAxis Depth { get; }

        public ChartAxis DepthTop { get; }
    }
}
