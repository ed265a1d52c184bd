// Stand-in for the outside chart library Steema.TeeChart, which no registry serves. Written from
// what GARNOZA's MainForm.cs and MainForm.Designer.cs use of it: a series holds its points in two
// value lists, XValues and YValues, whose Value is the live backing array (writing Value[i] changes
// point i); FastLine draws them as one line on the chart's bottom and left axes.
using System;
using System.Collections.Generic;
using System.Drawing;
using Steema.TeeChart.Drawing;

namespace Steema.TeeChart.Styles
{
    public enum ValueListOrder
    {
        Ascending
    }

    public enum ArrowHeadStyles
    {
        None
    }

    public enum PointerStyles
    {
        Rectangle
    }

    public class ValueList
    {
        private double[] values = new double[0];
        private int count;

        public string DataMember { get; set; }

        public ValueListOrder Order { get; set; }

        /// <summary>
        /// The backing array: its first Count entries are the values. It may be longer than Count.
        /// </summary>
        public double[] Value
        {
            get { return values; }
        }

        public int Count
        {
            get { return count; }
        }

        public double this[int index]
        {
            get
            {
                if (index < 0 || index >= count)
                    throw new ArgumentOutOfRangeException("index");
                return values[index];
            }
        }

        public int IndexOf(double value)
        {
            return Array.IndexOf(values, value, 0, count);
        }

        internal void Add(double value)
        {
            if (count == values.Length)
                Array.Resize(ref values, Math.Max(16, values.Length * 2));
            values[count++] = value;
        }

        internal void Clear()
        {
            values = new double[0];
            count = 0;
        }
    }

    public class MarksCallout
    {
        public ArrowHeadStyles ArrowHead { get; set; }

        public int ArrowHeadSize { get; set; }

        public ChartBrush Brush { get; } = new ChartBrush(Color.Black);

        public int Distance { get; set; }

        public bool Draw3D { get; set; }

        public int Length { get; set; }

        public PointerStyles Style { get; set; }
    }

    public class SeriesMarks
    {
        public MarksCallout Callout { get; } = new MarksCallout();

        public ChartFont Font { get; } = new ChartFont(Color.Black);
    }

    public abstract class Series
    {
        internal TChart Chart;

        public ValueList XValues { get; } = new ValueList();

        public ValueList YValues { get; } = new ValueList();

        public SeriesMarks Marks { get; } = new SeriesMarks();

        public string Title { get; set; }

        private bool active = true;

        /// <summary>Whether the series is drawn; the same as Visible.</summary>
        public bool Active
        {
            get { return active; }
            set { active = value; Repaint(); }
        }

        public bool Visible
        {
            get { return Active; }
            set { Active = value; }
        }

        public int Count
        {
            get { return XValues.Count; }
        }

        public void Add(double x, double y)
        {
            XValues.Add(x);
            YValues.Add(y);
        }

        public void Clear()
        {
            XValues.Clear();
            YValues.Clear();
            Repaint();
        }

        public void Repaint()
        {
            if (Chart != null)
                Chart.Invalidate();
        }

        /// <summary>The pixel column of point index on the chart's bottom axis.</summary>
        public int CalcXPos(int index)
        {
            return Chart.Axes.Bottom.CalcPosValue(XValues[index]);
        }

        /// <summary>The pixel row of point index on the chart's left axis.</summary>
        public int CalcYPos(int index)
        {
            return Chart.Axes.Left.CalcPosValue(YValues[index]);
        }

        internal abstract void Draw(Graphics g);
    }

    public class FastLine : Series
    {
        public ChartPen LinePen { get; } = new ChartPen(Color.Red);

        internal override void Draw(Graphics g)
        {
            if (Count < 2)
                return;
            PointF[] points = new PointF[Count];
            for (int i = 0; i < Count; i++)
                points[i] = new PointF(Chart.Axes.Bottom.CalcPosValueF(XValues.Value[i]),
                                       Chart.Axes.Left.CalcPosValueF(YValues.Value[i]));
            using (Pen pen = LinePen.CreatePen())
                g.DrawLines(pen, points);
        }
    }
}
