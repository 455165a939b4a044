/*
 * Checks the rewrite-rule fraktal parser, its error report, rule expansion, text round trip and
 * painting, and also arithmetic on RootNumber values. Koch is a valid definition, while Broken
 * holds a fault on most of its lines.
 */
using System.Drawing;
using System.Linq;
using UseFullFunctions.Maths.ExtendedNumerics;
using UseFullFunctions.Maths.Fraktal;
using Xunit;

namespace UseFullFunctions.Tests.Maths
{
	public class FraktalTests
	{
		internal const string Koch = "$name: Koch snowflake\n$init: A\n$angle: 60\n$length: A=5\n$length: F=5\nA -> F--F--F\nF -> F+F--F+F";
		internal const string Broken = "$name: Broken\n$angle:90\n$length: F=10\nF -> F+G\nX->F\nF -> F*F";

		[Fact]
		public void FindeErrorsListsEachFault()
		{
			var parser = new FraktalParser();
			Assert.Empty(parser.FindeErrors(Koch));
			Assert.Equal(new[]
			{
				"Line 1: \": \" was expected, but not found",
				"Line 3 Therm: Literal at char 2 has no defined length",
				"Line 4: \" -> \" is expected but not found",
				"Line 5 Therm: Char 1 ('*') is not valid",
				"\"$init\"-Tag is missing.",
				"\"$angle\"-Tag is missing.",
			}, parser.FindeErrors(Broken));
		}

		[Fact]
		public void TurnsEqualEachOtherButNotNull()
		{
			FraktalTurn turn = new FraktalTurn(), none = null;
			// The equality operators must handle null on either side without throwing, and two
			// fresh turns must compare equal.
			Assert.True(turn == new FraktalTurn() && none == null);
			Assert.True(turn != null && none != turn);
			Assert.False(turn == null);
		}

		[Fact]
		public void ParseAndExpand()
		{
			var fraktal = new FraktalParser().Parse(Koch);
			Assert.Equal(60, fraktal.DrawingOptions.Angle);
			var therm = fraktal.ComputeFraktal(3);
			// A -> 3 F, each F -> 4 F per level: 3 F after the first, then 4 F for each F: 3 * 4^3
			Assert.Equal(192, therm.Count(e => e is FraktalLiteral));
		}

		[Fact]
		public void TextConverterWritesParsableRules()
		{
			var fraktal = new FraktalParser().Parse(Koch);
			// The converter's output must parse back into the same rules in the same order, with
			// the same expansion length at level 2.
			var text = new FraktalToTextConverter().Convert(fraktal, true);
			var again = new FraktalParser().Parse(text);
			Assert.Equal(fraktal.Count, again.Count);
			for (int i = 0; i < fraktal.Count; i++)
			{
				Assert.Equal(fraktal[i].Literal.Value, again[i].Literal.Value);
				Assert.Equal(fraktal[i].Therm.ToString(), again[i].Therm.ToString());
			}
			Assert.Equal(fraktal.ComputeFraktal(2).Count, again.ComputeFraktal(2).Count);
		}

		[Fact]
		public void PainterDrawsLineColor()
		{
			var painter = new FraktalPainter { Fraktal = new FraktalParser().Parse(Koch), LineColor = Color.Blue, LineWidth = 1 };
			using (var bmp = new Bitmap(160, 170))
			using (var g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				// Moves the drawing origin to (10, 125) before painting at level 3. The test then
				// requires more than 200 pixels in the exact line colour and a Status of 2.
				g.TranslateTransform(10, 125);
				bool enabled = true;
				painter.Paint(g, 3, ref enabled);
				int blue = 0;
				for (int x = 0; x < bmp.Width; x++)
					for (int y = 0; y < bmp.Height; y++)
						if (bmp.GetPixel(x, y).ToArgb() == Color.Blue.ToArgb()) blue++;
				Assert.True(blue > 200, "blue pixels: " + blue);
				Assert.Equal(2, painter.Status);
			}
		}

		[Fact]
		public void RootNumberArithmetic()
		{
			// Equal radicands let the factors combine: 5√2 − 3√2 = 2√2.
			var sum = new RootNumber(5, 2) - new RootNumber(3, 2);
			Assert.Equal(2, sum.Factor);
			Assert.Equal(2, sum.RootedNumber);
			var product = new RootNumber(2, 3) * new RootNumber(4, 5);
			Assert.Equal(8, product.Factor);
			Assert.Equal(15, product.RootedNumber);
			var quotient = new RootNumber(6, 10) / new RootNumber(3, 5);
			Assert.Equal(2, quotient.Factor);
			Assert.Equal(2, quotient.RootedNumber);
			// Unlike radicands cannot merge, so the result's radicand is 1 and its Absolute equals
			// √2 + √3.
			var mixed = new RootNumber(1, 2) + new RootNumber(1, 3);
			Assert.Equal(1, mixed.RootedNumber);
			Assert.Equal(System.Math.Sqrt(2) + System.Math.Sqrt(3), mixed.Absolute, 10);
		}
	}
}
