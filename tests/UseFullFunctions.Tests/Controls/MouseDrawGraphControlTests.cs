/*
 * Checks the stroke recognizer in two ways: through MouseDrawGraphControl, fed by mouse events
 * raised by reflection, and directly through MainRecognizer and Graph. The tests cover which
 * pattern name wins and how scores of several samples with one name add up. They also cover what
 * happens with no samples, how a node close to another is merged and how a stroke starting late is
 * scored. The last test checks that saved patterns and their GraphInfo load back unchanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UseFullFunctions.Controls.MouseDrawingMuster;
using UseFullFunctions.Maths.Vector;
using Xunit;

namespace UseFullFunctions.Tests.Controls
{
	public class MouseDrawGraphControlTests
	{
		/// <summary>
		/// Both shapes are closed, since the last corner repeats the first.
		/// </summary>
		static readonly Point[] Square = { new Point(50, 50), new Point(250, 50), new Point(250, 250), new Point(50, 250), new Point(50, 50) };
		static readonly Point[] Triangle = { new Point(150, 50), new Point(50, 250), new Point(250, 250), new Point(150, 50) };

		static void Raise(Control c, string handler, int x, int y)
		{
			// OnMouseDown, OnMouseMove and OnMouseUp are protected on Control, so they are called
			// by reflection with a left-button press at (x, y).
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		/// <summary>Presses at the first corner, moves in 20 steps along each side, releases at the last.</summary>
		static void Stroke(Control c, Point[] corners)
		{
			Raise(c, "OnMouseDown", corners[0].X, corners[0].Y);
			for (int k = 1; k < corners.Length; k++)
				for (int i = 1; i <= 20; i++)
					Raise(c, "OnMouseMove", corners[k - 1].X + (corners[k].X - corners[k - 1].X) * i / 20, corners[k - 1].Y + (corners[k].Y - corners[k - 1].Y) * i / 20);
			Raise(c, "OnMouseUp", corners[corners.Length - 1].X, corners[corners.Length - 1].Y);
		}

		[Fact]
		public void MouseStrokesAreRecognisedAndDrawn()
		{
			using (var form = new Form { ClientSize = new Size(300, 300) })
			{
				var control = new MouseDrawGraphControl { Dock = DockStyle.Fill };
				form.Controls.Add(control);
				form.Show();
				Stroke(control, Square);
				Assert.Equal("Square", control.Recognizer.Matching[0].Item1);
				using (var bmp = new Bitmap(control.Width, control.Height))
				{
					control.DrawToBitmap(bmp, new Rectangle(Point.Empty, control.Size));
					// (250, 150) is the middle of the square's right side, drawn in red.
					Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(250, 150).ToArgb());
				}
				Stroke(control, Triangle);
				Assert.Equal("Tri", control.Recognizer.Matching[0].Item1);
				// ViewText keeps the earlier stroke's result and adds the new one after it.
				Assert.Equal("(Square)(Tri)", control.Recognizer.ViewText);
			}
		}

		[Fact]
		public void RankingSumsSamplesOfOneNameBestFirst()
		{
			var recognizer = new MainRecognizer();
			recognizer.CheckPatterns.AddRange(new[] { Graph.CreateSquare(), Graph.CreateTri(), Graph.CreateTri(), Graph.CreateBlitz() });
			foreach (var p in Triangle) recognizer.AddNode(new Vector2(p.X, p.Y));
			recognizer.ProcessData();

			var m = recognizer.Pattern.Matchings;
			Assert.Equal(new[] { "Tri", "Blitz", "Square" }, recognizer.Matching.Select(t => t.Item1));
			// Pattern.Matchings holds one score per check pattern in list order. The two Tri
			// samples at indices 1 and 2 add up to Tri's score.
			Assert.Equal(m[1] + m[2], recognizer.Matching[0].Item2);
			// SumScore is the total over all four check patterns.
			Assert.Equal(m.Sum(), recognizer.SumScore, 6);
			Assert.Equal("(Tri)", recognizer.ViewText);
			// a GraphInfo entry for the winner appends its text instead
			recognizer.GraphInfo.Add(new PresentingGraphInfo { GraphName = "Tri", ViewText = "3" });
			recognizer.ProcessData();
			Assert.Equal("(Tri)3", recognizer.ViewText);
		}

		[Fact]
		public void WithoutSamplesNothingWinsAndDrawingGoesOn()
		{
			var recognizer = new MainRecognizer();
			foreach (var p in Triangle) recognizer.AddNode(new Vector2(p.X, p.Y));
			recognizer.ProcessData();
			Assert.Empty(recognizer.Matching);
			Assert.Equal("", recognizer.ViewText);
			// Drawing with nothing matched must not throw.
			using (var bmp = new Bitmap(300, 300))
			using (var g = Graphics.FromImage(bmp))
				recognizer.Draw(g);
		}

		[Fact]
		public void CloseNodeMergesWithoutCountingItsGapTwice()
		{
			var graph = new Graph();
			foreach (var p in new[] { new Vector2(0, 0), new Vector2(100, 0), new Vector2(104, 3), new Vector2(100, 100), new Vector2(0, 100) })
				graph.Nodes.Add(new Node(p));
			graph.Process(new Graph[0]);
			// The node at (104, 3), 5 pixels from (100, 0), is merged, which leaves the four
			// corners.
			Assert.Equal(4, graph.Nodes.Count);
			// the merged side runs 100 + 5 to the close node, then about 97 on to the corner
			var side = graph.Nodes.Single(n => n.Position.X == 100 && n.Position.Y == 0).Length;
			var other = graph.Nodes.Single(n => n.Position.X == 100 && n.Position.Y == 100).Length;
			// (5 + √9425) / 100 ≈ (5 + 97.08) / 100 ≈ 1.02. Adding the 5-pixel gap a second time
			// would give about 1.07.
			Assert.Equal((5 + Math.Sqrt(16 + 97 * 97)) / 100, side / other, 2);
		}

		[Fact]
		public void AStrokeMatchedFromALateStartIsNoPerfectMatch()
		{
			// three sides of a square and a straight tail: from its fourth node on, only one node
			// lies against the square's first, a perfect fit
			var test = new Graph();
			foreach (var p in new[] { new Vector2(0, 100), new Vector2(0, 0), new Vector2(100, 0), new Vector2(100, 100), new Vector2(100, 200) })
				test.Nodes.Add(new Node(p));
			// Both graphs are prepared the same way, FinishNew then NormLength, before CheckNew
			// compares them.
			test.FinishNew();
			test.NormLength();
			var square = Graph.CreateSquare();
			square.FinishNew();
			square.NormLength();
			Assert.True(Graph.CheckNew(square, test) < 50);
		}

		[Fact]
		public void SavedPatternsLoadIntoANewRecognizer()
		{
			var saved = new MainRecognizer();
			saved.CheckPatterns.AddRange(new[] { Graph.CreateSquare(), Graph.CreateTri(), Graph.CreateM(), Graph.CreateBlitz() });
			saved.GraphInfo.Add(new PresentingGraphInfo { GraphName = "Tri", ViewText = "3" });
			var path = Path.GetTempFileName();
			try
			{
				saved.SaveCheckPatterns(path, false);
				var loaded = new MainRecognizer();
				loaded.LoadCheckPatterns(path, false);
				// Patterns are compared by name and by the text of every node, sorted by name so
				// their order in the file does not matter.
				Func<MainRecognizer, string> dump = r => string.Join(";", r.CheckPatterns.OrderBy(g => g.Name)
					.Select(g => g.Name + ":" + string.Join(" ", g.Nodes.Select(n => n.ToString()))));
				Assert.Equal(dump(saved), dump(loaded));
				// The GraphInfo entry is saved and loaded along with the patterns.
				Assert.Equal("Tri -> 3", loaded.GraphInfo.Single().ToString());
			}
			finally { File.Delete(path); }
		}
	}
}
