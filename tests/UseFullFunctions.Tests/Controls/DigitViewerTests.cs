/*
 * Checks DigitViewer by rendering it to a bitmap and reading one pixel at the middle of each of
 * its sixteen segments. It also checks how StandartConverter maps characters to segment sets. Lit
 * turns the probe pixels back into a Digit flag set, so each test can compare the drawn figure
 * with the expected flags.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UseFullFunctions.Controls.Digits;
using Xunit;

namespace UseFullFunctions.Tests.Controls
{
	public class DigitViewerTests
	{
		// Midpoints of each segment for a 100 x 200 viewer: the figure spans (20, 40) to (80, 160)
		// with its centre at (50, 100).
		static readonly (Digit Segment, Point Mid)[] Probes =
		{
			(Digit.TopHorzLeft, new Point(35, 40)), (Digit.TopHorzRight, new Point(65, 40)),
			(Digit.LeftVertTop, new Point(20, 70)), (Digit.SlashTopLeft, new Point(35, 70)),
			(Digit.MiddleVertTop, new Point(50, 70)), (Digit.SlashTopRight, new Point(65, 70)),
			(Digit.RightVertTop, new Point(80, 70)), (Digit.MiddleHorzLeft, new Point(35, 100)),
			(Digit.MiddleHorzRight, new Point(65, 100)), (Digit.LeftVertBot, new Point(20, 130)),
			(Digit.SlashBotLeft, new Point(35, 130)), (Digit.MiddleVertBot, new Point(50, 130)),
			(Digit.SlashBotRight, new Point(65, 130)), (Digit.RightVertBot, new Point(80, 130)),
			(Digit.BotHorzLeft, new Point(35, 160)), (Digit.BotHorzRight, new Point(65, 160)),
		};

		static Digit Lit(DigitViewer viewer)
		{
			using (var bmp = new Bitmap(viewer.Width, viewer.Height))
			{
				viewer.DrawToBitmap(bmp, new Rectangle(Point.Empty, viewer.Size));
				var lit = Digit.None;
				foreach (var p in Probes)
				{
					int c = bmp.GetPixel(p.Mid.X, p.Mid.Y).ToArgb();
					// Each probe pixel must be exactly ForeColor, which adds its segment, or else
					// InactiveColor. Any other colour fails the test.
					if (c == viewer.ForeColor.ToArgb()) lit |= p.Segment;
					else Assert.Equal(viewer.InactiveColor.ToArgb(), c);
				}
				return lit;
			}
		}

		[Fact]
		public void ShowsTheFirstCharacterAsSegments()
		{
			using (var form = new Form())
			{
				var viewer = new DigitViewer { Size = new Size(100, 200), ForeColor = Color.Red, InactiveColor = Color.Blue };
				form.Controls.Add(viewer);
				form.Show();
				viewer.Text = "8";
				// 8 lights the outer ring and both middle horizontals, but no slashes and no
				// middle verticals.
				Assert.Equal(Digit.TopHorzLeft | Digit.TopHorzRight | Digit.LeftVertTop | Digit.LeftVertBot | Digit.RightVertTop
					| Digit.RightVertBot | Digit.MiddleHorzLeft | Digit.MiddleHorzRight | Digit.BotHorzLeft | Digit.BotHorzRight, Lit(viewer));
				// Only the first character is shown, so "17" draws a 1: the two right verticals.
				viewer.Text = "17";
				Assert.Equal(Digit.RightVertTop | Digit.RightVertBot, Lit(viewer));
				viewer.Text = "#";
				// A character with no shape leaves every probe at InactiveColor.
				Assert.Equal(Digit.None, Lit(viewer));
			}
		}

		[Fact]
		public void ResizingRepaintsTheWholeFigure()
		{
			using (var form = new Form { ClientSize = new Size(300, 300) })
			{
				var viewer = new DigitViewer { Size = new Size(100, 200) };
				form.Controls.Add(viewer);
				form.Show();
				Application.DoEvents();
				var invalid = Rectangle.Empty;
				viewer.Invalidated += (s, e) => invalid = Rectangle.Union(invalid, e.InvalidRect);
				// Every rectangle invalidated by the shrink is joined, and together they must
				// cover the whole new client area.
				viewer.Size = new Size(50, 100);
				Assert.Equal(viewer.ClientRectangle, invalid);
			}
		}

		[Fact]
		public void StandartConverterMapsDigitsAndLettersInEitherCase()
		{
			var converter = new StandartConverter();
			// All 36 digits and capital letters must map to some segments.
			var shapes = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Select(converter.Convert).ToList();
			Assert.DoesNotContain(Digit.None, shapes);
			// 5 and S share a shape, every other digit and letter has its own
			Assert.Equal(35, shapes.Distinct().Count());
			for (char c = 'a'; c <= 'z'; c++)
				Assert.Equal(converter.Convert(char.ToUpperInvariant(c)), converter.Convert(c));
			// Spaces, punctuation, letters outside A to Z and a line break all map to None.
			foreach (char c in " #-.äß\n")
				Assert.Equal(Digit.None, converter.Convert(c));
		}
	}
}
