/*
 * Holds the plotter's curves and renders them by sampling each one across the visible x range and
 * turning the samples into pixels through FunctionPlotter.GetPoint. Draw picks one of four drawing
 * modes for each curve, falling back to the plotter's default. Every mode steps by the x axis
 * Interval divided by the curve's IntervallSteps, so the axis Interval must already be set when
 * Draw runs. The line and curve modes pass their samples through Optimize, which rounds them to
 * pixels and drops redundant points before handing them to GDI+.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace UseFullFunctions.Maths.FunctionPlotter
{
    public sealed class CurveCollection : List<iCurve>
    {
        /// <summary>
        /// Rounds a float point to the nearest integer point; used by ConvertAll in Optimize.
        /// </summary>
        static readonly Converter<PointF, Point> roundPoint = delegate (PointF p) { return Point.Round(p); };
        internal CurveCollection() : base() { }

        /// <summary>
        /// Turns pixel column val of a span len into a plot x value, with the centre of the span
        /// mapping to -offset. Example: len 400, Zoom 10 and offset 0 give 20 for val 0 and -20 for
        /// val 400.
        /// </summary>
        private double ReComp(int val, int len, double Zoom, double offset)
        {
            return ((len / 2D) - val) / Zoom - offset;
        }

        internal void Draw(FunctionPlotter owner, Graphics g, AxisDescription x, AxisDescription y, Size Size, double offx, double offy, CurveDrawMode Default)
        {
            Point P = Point.Round(owner.GetPoint(offx, offy));

            // v is the lower sample bound and mv the upper one. Inversion only flips the sign of
            // the argument passed to Compute, so the sampled range is the same either way and
            // the loops below run upward from v to mv.
            double v = ReComp(Size.Width, Size.Width, x.Zoom, offx);
            double mv = ReComp(0, Size.Width, x.Zoom, offx);


            // Enumerates a copy, so changes to the collection made while drawing do not disturb
            // the loop.
            iCurve[] Arr = ToArray();

            foreach (iCurve Current in Arr)
            {
                CurveDrawMode Mode = Current.Mode;
                // A curve left at Default uses the mode the plotter passes in.
                if (Mode == CurveDrawMode.Default) Mode = Default;

                Pen p = new Pen(Current.Color, Current.Width);
                p.DashStyle = Current.Style;
                // The dash pattern only takes effect with the Custom style.
                if (Current.Style == DashStyle.Custom) p.DashPattern = Current.DashPattern;

                // st runs in plot units from v to mv; st + offx is the value GetPoint maps, which
                // lands on pixel columns Width down to 0, covering the whole width.
                double st = v;

                switch (Mode)
                {
                    case CurveDrawMode.SinglePoints:


                        using (SolidBrush b = new SolidBrush(Current.Color))
                            while (st <= mv)
                            {
                                try
                                {
                                    // The sign flip on the argument pairs with GetPoint's
                                    // subtraction: with x not inverted, argument a lands at pixel
                                    // Width/2 + (a - offx) * Zoom, so larger arguments appear
                                    // further right. A sample that throws is simply skipped.
                                    g.FillEllipse(b, new RectangleF(owner.GetPoint(st + offx, Current.Compute(st * (x.Inverted ? 1 : -1))
                                                                * (y.Inverted ? 1 : -1) + offy), new Size(1, 1)));
                                }
                                catch { }
                                // Step example: Interval 2 and IntervallSteps 10 give 0.2, so the
                                // range -20..20 takes 201 samples.
                                st += x.Interval / Current.IntervallSteps;
                            }

                        break;
                    case CurveDrawMode.SingleLines:
                        // Previous sample; null means there is nothing to connect to, either at
                        // the start or after a failed Compute.
                        PointF? lf = null;

                        while (st <= mv)
                        {
                            try
                            {
                                PointF pt = owner.GetPoint(st + offx, Current.Compute(st * (x.Inverted ? 1 : -1)) * (y.Inverted ? 1 : -1) + offy);
                                // The first valid point only starts a segment, and each later one
                                // draws from the previous point. Resetting lf to null in the catch
                                // breaks the line, so no segment bridges a failed sample.
                                if (!lf.HasValue) lf = pt;
                                else { g.DrawLine(p, lf.Value, pt); lf = pt; }

                            }
                            catch { lf = null; }
                            st += x.Interval / Current.IntervallSteps;
                        }

                        break;
                    case CurveDrawMode.LineList:
                        List<PointF> LineList = new List<PointF>();

                        while (st <= mv)
                        {
                            try
                            {
                                LineList.Add(owner.GetPoint(st + offx, Current.Compute(st * (x.Inverted ? 1 : -1)) * (y.Inverted ? 1 : -1) + offy));
                            }
                            catch { }
                            st += x.Interval / Current.IntervallSteps;
                        }
                        // Optimize reads the first element and keeps both the first and last, so
                        // two or more inputs always yield at least two points to draw.
                        if (LineList.Count >= 2) g.DrawLines(p, Optimize(LineList, Size.Height).ToArray());
                        break;

                    case CurveDrawMode.Curve:
                        List<PointF> CurveList = new List<PointF>();

                        while (st <= mv)
                        {
                            try
                            {
                                CurveList.Add(owner.GetPoint(st + offx, Current.Compute(st * (x.Inverted ? 1 : -1)) * (y.Inverted ? 1 : -1) + offy));
                            }
                            catch { }
                            st += x.Interval / Current.IntervallSteps;
                        }

                        // Same as LineList, but DrawCurve draws a cardinal spline through the
                        // reduced points.
                        if (CurveList.Count >= 2) g.DrawCurve(p, Optimize(CurveList, Size.Height).ToArray());
                        break;
                }
                // Each curve gets its own pen, released once its mode has been drawn.
                p.Dispose();
            }
        }

        private List<PointF> Optimize(List<PointF> pin)
        {
            return pin;
        }

        /// <summary>
        /// Rounds to pixels, then reduces in two passes: the first collapses runs of points above
        /// or below the visible height, and the second drops the middle of runs with equal Y. The
        /// first and last input points are always kept, and the list must not be empty.
        /// </summary>
        private List<Point> Optimize(List<PointF> pin, int maxHeight)
        {
            List<Point> l1 = pin.ConvertAll(roundPoint);
            List<Point> l2 = new List<Point>();

            // state 0 means on screen, 1 means one off-screen point seen (pstt), and 2 means more
            // than one, with ped holding the latest.
            int state = 0;
            Point pstt, ped = default(Point);

            l2.Add(pstt = l1[0]);

            for (int pos = 1; pos < l1.Count - 1; pos++)
            {
                // Example with height 100 and Ys 10, -5, -8, -12, 30, 20: -5 is added on entering
                // the run, -8 and -12 only move ped, and 30 adds -5 again, then -12, then 30,
                // giving 10, -5, -5, -12, 30, 20. A run still open at the end keeps only its first
                // point before the final one.
                if (l1[pos].Y < 0 || l1[pos].Y >= maxHeight)
                {
                    switch (state)
                    {
                        case 0:
                            state++;
                            l2.Add(pstt = l1[pos]);
                            break;
                        case 1:
                            state++;
                            ped = l1[pos];
                            break;
                        case 2:
                            ped = l1[pos];
                            break;
                    }
                }
                else
                {
                    if (state != 0)
                    {
                        l2.Add(pstt);
                        if (state == 2)
                            l2.Add(ped);
                        state = 0;
                    }
                    l2.Add(l1[pos]);
                }

            }

            l2.Add(l1[l1.Count - 1]);

            // The second pass works on the first pass's output; pstt is now the last kept point
            // whose Y started a run.
            l1 = l2;
            l2 = new List<Point>();

            l2.Add(pstt = l1[0]);

            state = 0;

            for (int pos = 1; pos < l1.Count - 1; pos++)
            {
                // Only Y is compared, so a flat run keeps its first and last point. Example: Ys 5,
                // 5, 5, 7, 9 keep indices 0, 2, 3 and 4. A flat run reaching the last point loses
                // its own last point, because ped is only flushed when Y changes.
                if (pstt.Y == l1[pos].Y)
                {
                    switch (state)
                    {
                        case 0:
                            ped = l1[pos];
                            state++;
                            break;
                        case 1:
                            ped = l1[pos];
                            break;
                    }
                }
                else
                {
                    if (state == 1) l2.Add(ped);
                    l2.Add(pstt = l1[pos]);
                    state = 0;
                }
            }
            // The final point is appended unconditionally, as in the first pass.
            l2.Add(l1[l1.Count - 1]);
            return l2;
        }
    }
}
