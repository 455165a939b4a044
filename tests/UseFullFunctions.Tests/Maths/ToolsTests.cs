/*
 * Tests the Maths helper extensions for points, colours and Graphics transforms. Map runs a point
 * through the Graphics object's current matrix, so each transform call is checked by where a point
 * ends up.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using UseFullFunctions.Maths;
using Xunit;
using WT = UseFullFunctions.Maths.Tools.GraphicTools.WorldTransformationType;

namespace UseFullFunctions.Tests.Maths
{
	public class ToolsTests
	{
		static PointF Map(Graphics g, PointF p)
		{
			var pts = new[] { p };
			g.Transform.TransformPoints(pts);
			return pts[0];
		}

		[Fact]
		public void InnerCombineScaleHotSpotAndRotateZ()
		{
			// Inner counts the far edge as inside, so (10, 20) lies in a 10 by 20 rectangle while
			// x = 10.5 does not.
			Assert.True(new Point(10, 20).Inner(new Rectangle(0, 0, 10, 20)));
			Assert.False(new PointF(10.5f, 0).Inner(new RectangleF(0, 0, 10, 20)));
			// Black combined with white gives 127 per channel, which is half of 255 rounded down.
			Assert.Equal(Color.FromArgb(255, 127, 127, 127).ToArgb(), Color.Black.Combine(Color.White).ToArgb());
			using (var bmp = new Bitmap(10, 10))
			using (var g = Graphics.FromImage(bmp))
			{
				// For 0.5, the infinity type yields 2 and Square yields 0.25.
				Assert.Equal(2f, g.GetScaleFactor(0.5f, 1, WT.InfintyTransformation));
				Assert.Equal(0.25f, g.GetScaleFactor(0.5f, 1, WT.Square));
				// true moves the origin to the hot spot, and false moves it back.
				g.MakeHotSpot(new PointF(5, 7), true);
				Assert.Equal(new PointF(5, 7), Map(g, PointF.Empty));
				g.MakeHotSpot(new PointF(5, 7), false);
				Assert.Equal(PointF.Empty, Map(g, PointF.Empty));
				g.RotateZ(90);
				var p = Map(g, new PointF(1, 0));
				Assert.Equal(0, p.X, 4);
				Assert.Equal(1, p.Y, 4);
			}
		}

		[Fact]
		public void RotateXAndYTakeDegrees()
		{
			using (var bmp = new Bitmap(10, 10))
			using (var g = Graphics.FromImage(bmp))
			{
				g.RotateX(90);
				// Elements runs m11, m12, m21, m22, dx, dy. Rotating 90 degrees about x keeps the
				// x scale at 1 and collapses the y scale to cos 90 = 0, while 60 degrees about y
				// gives cos 60 = 0.5 on x.
				Assert.Equal(1, g.Transform.Elements[0], 4);
				Assert.Equal(0, g.Transform.Elements[3], 4);
				g.ResetTransform();
				g.RotateY(60);
				Assert.Equal(0.5, g.Transform.Elements[0], 4);
				g.ResetTransform();
				// Rotate's first argument is the x angle, so the y scale drops to 0.5.
				g.Rotate(60, 0, 0);
				Assert.Equal(0.5, g.Transform.Elements[3], 4);
			}
		}
	}
}
