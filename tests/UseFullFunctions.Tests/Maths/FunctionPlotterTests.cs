/*
 * Tests the FunctionPlotter control by hosting it in a shown 300 by 300 form, rendering it with
 * DrawToBitmap and looking for colours at the pixels where world coordinates should land. Curves
 * are placed relative to the centre, and Zoom sets pixels per world unit: at 40, world (1, 0) sits
 * 40 pixels right of centre. Offsets shift the origin. Some tests count Paint events to see which
 * property changes trigger a repaint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UseFullFunctions.Maths.FunctionPlotter;
using UseFullFunctions.Maths.FunctionPlotter.SpecialCurveContent;
using Xunit;

namespace UseFullFunctions.Tests.Maths
{
	public class FunctionPlotterTests
	{
		/// <summary>
		/// Records which world coordinates the plotter assigns to Pixel during drawing. X and Y
		/// stay NaN until Draw runs.
		/// </summary>
		class Probe : SpecialContent
		{
			public PointF Pixel;
			public double X = double.NaN, Y = double.NaN;
			public override void Draw(DrawParameters param) { param.ComputeCoordinates(Pixel, out X, out Y); }
		}

		static Form Host(out FunctionPlotter plotter)
		{
			var form = new Form { ClientSize = new Size(300, 300) };
			plotter = new FunctionPlotter { Dock = DockStyle.Fill };
			form.Controls.Add(plotter);
			form.Show();
			// Lets the form process pending messages so that the docked plotter has its final size
			// before the tests measure it.
			Application.DoEvents();
			return form;
		}

		static Bitmap Draw(FunctionPlotter plotter)
		{
			var bmp = new Bitmap(plotter.Width, plotter.Height);
			plotter.DrawToBitmap(bmp, new Rectangle(Point.Empty, plotter.Size));
			return bmp;
		}

		static bool Near(Bitmap bmp, double x, double y, Color c)
		{
			// Searching a 5 by 5 square around the rounded point tolerates line width and
			// rounding.
			for (int dx = -2; dx <= 2; dx++)
				for (int dy = -2; dy <= 2; dy++)
					if (bmp.GetPixel((int)Math.Round(x) + dx, (int)Math.Round(y) + dy).ToArgb() == c.ToArgb()) return true;
			return false;
		}

		[Fact]
		public void DrawsAxesAndCurveWhereWorldPointsMap()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				plotter.StandartCurve = new SimpleCurve((s, x) => Math.Sin(x)) { Color = Color.Red, Width = 2 };
				plotter.XAxis.Zoom = plotter.YAxis.Zoom = 40;
				using (var bmp = Draw(plotter))
				{
					double cx = plotter.Width / 2, cy = plotter.Height / 2;
					Assert.True(Near(bmp, cx, 20, Color.Black), "y axis");
					Assert.True(Near(bmp, 20, cy, Color.Black), "x axis");
					// world (pi/2, 1) lies right and above the centre, (-pi/2, -1) left and below
					Assert.True(Near(bmp, cx + Math.PI / 2 * 40, cy - 40, Color.Red), "sin(pi/2)");
					Assert.True(Near(bmp, cx - Math.PI / 2 * 40, cy + 40, Color.Red), "sin(-pi/2)");
					// Checks that the y direction is not flipped: sin(pi/2) must not appear below
					// the centre.
					Assert.False(Near(bmp, cx + Math.PI / 2 * 40, cy + 40, Color.Red), "mirrored");
				}
			}
		}

		[Fact]
		public void InvertedXAxisMirrorsTheCurve()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				plotter.Curves.Add(new SimpleCurve((s, x) => Math.Sign(x)) { Color = Color.Red, Width = 2 });
				plotter.XAxis.Inverted = true;
				plotter.XAxis.Zoom = plotter.YAxis.Zoom = 40;
				// world x > 0 lies left of the centre, where the step is at y = 1
				using (var bmp = Draw(plotter))
					Assert.True(Near(bmp, plotter.Width / 2 - 60, plotter.Height / 2 - 40, Color.Red) && Near(bmp, plotter.Width / 2 + 60, plotter.Height / 2 + 40, Color.Red));
			}
		}

		[Fact]
		public void ClearingTheStandardCurveLeavesAxesDrawn()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				plotter.StandartCurve = new SimpleCurve((s, x) => 1) { Color = Color.Red };
				// Setting StandartCurve to null also removes it from Curves, yet the axes are
				// still drawn.
				plotter.StandartCurve = null;
				Assert.Empty(plotter.Curves);
				using (var bmp = Draw(plotter))
					Assert.True(Near(bmp, plotter.Width / 2, 20, Color.Black) && !Near(bmp, 20, plotter.Height / 2 - 10, Color.Red));
			}
		}

		[Fact]
		public void SettingOffsetRepaintsAfterFirstPaint()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				// Forces the first paint here, so the offset change below has to trigger a fresh
				// paint of its own.
				plotter.Refresh();
				int paints = 0;
				plotter.Paint += (s, e) => paints++;
				plotter.OffsetX = 2;
				Application.DoEvents();
				Assert.True(paints > 0);
				// At the default zoom the test expects 10 pixels per unit, so OffsetX = 2 moves
				// the y axis 20 pixels left of centre.
				using (var bmp = Draw(plotter))
					Assert.True(Near(bmp, plotter.Width / 2 - 2 * 10, 20, Color.Black), "y axis shifted");
			}
		}

		[Fact]
		public void CurveWithNoComputableSampleLeavesTheRestDrawn()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				// Every sample throws ArithmeticException, in both line-list and curve mode, and
				// drawing must still complete with the axes in place.
				SimpleCurveComputeHandle none = (s, x) => { throw new ArithmeticException(); };
				plotter.Curves.Add(new SimpleCurve(none) { Mode = CurveDrawMode.LineList });
				plotter.Curves.Add(new SimpleCurve(none) { Mode = CurveDrawMode.Curve });
				using (var bmp = Draw(plotter))
					Assert.True(Near(bmp, plotter.Width / 2, 20, Color.Black), "y axis");
			}
		}

		[Fact]
		public void ReplacedAxesRepaintAndTheOldOnesNoLonger()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				AxisDescription oldX = plotter.XAxis, oldY = plotter.YAxis;
				int paints = 0;
				plotter.Paint += (s, e) => paints++;
				plotter.XAxis = new AxisDescription();
				plotter.YAxis = new AxisDescription();
				Application.DoEvents();
				// Each axis replacement repaints once, which gives two paints.
				Assert.Equal(2, paints);
				plotter.XAxis.Zoom = plotter.YAxis.Zoom = 20;
				// Zooming the new axes adds two more paints, while the replaced axes cause none,
				// so the count stops at four.
				oldX.Zoom = oldY.Zoom = 20;
				Application.DoEvents();
				Assert.Equal(4, paints);
			}
		}

		[Fact]
		public void EachConverterLabelsItsOwnAxis()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				var x = new List<bool>();
				var y = new List<bool>();
				// The second argument marks which axis a label belongs to: true for every x label
				// and false for every y label.
				plotter.ValueConverterX = (v, h, s, e) => { x.Add(h); return "x"; };
				plotter.ValueConverterY = (v, h, s, e) => { y.Add(h); return "y"; };
				Draw(plotter).Dispose();
				Assert.NotEmpty(x);
				Assert.NotEmpty(y);
				Assert.All(x, h => Assert.True(h));
				Assert.All(y, h => Assert.False(h));
			}
		}

		[Fact]
		public void SpecialContentMapsPixelsLikeCurves()
		{
			FunctionPlotter plotter;
			using (Host(out plotter))
			{
				var probe = new Probe();
				plotter.SpecialCurves.Add(new SpecialCurve(probe));
				plotter.OffsetX = 1;
				plotter.OffsetY = 0.5;
				// Curves put world (x, y) at GetPoint(-x + OffsetX, y + OffsetY) with the default axes
				probe.Pixel = plotter.GetPoint(-3 + 1, 2 + 0.5);
				// Drawing turns the pixel back into world coordinates, so world (3, 2), placed at
				// GetPoint(-2, 2.5), must read back as (3, 2).
				Draw(plotter).Dispose();
				Assert.Equal(3, probe.X, 6);
				Assert.Equal(2, probe.Y, 6);
				// and at GetPoint(x + OffsetX, ...) with an inverted x axis
				plotter.XAxis.Inverted = true;
				// With the inversion the same point sits at GetPoint(4, 2.5), and X must still
				// read back as 3.
				probe.Pixel = plotter.GetPoint(3 + 1, 2 + 0.5);
				Draw(plotter).Dispose();
				Assert.Equal(3, probe.X, 6);
			}
		}
	}
}
