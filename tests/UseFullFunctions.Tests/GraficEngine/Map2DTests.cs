/*
 * Tests for the 2D map: MapPos coordinate arithmetic, segments saved to and loaded from files as
 * the view moves, and drawing and clicks in a live window. ByteCell is a minimal MapCell whose
 * saved form is its byte four times. It records where each layer drew it and appends to the shared
 * static Log, which the window tests read frame by frame. Fill lays out a 4 by 4 grid of segments
 * whose cell values encode their global position, and TempFolder gives each map its own file
 * folder. Segment saving and loading run off the test thread, so the tests poll with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using UseFullFunctions.Engines.UltimativeGraficEngine;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus;
using UseFullFunctions.Engines.UltimativeGraficEngine.Map2D;
using UseFullFunctions.Maths.Vector;
using Xunit;

namespace UseFullFunctions.Tests.GraficEngine
{
	/// <summary>
	/// A cell of one byte; it writes the byte four times and notes where each layer was drawn.
	/// </summary>
	public class ByteCell : MapCell
	{
		/// <summary>
		/// Shared by every map and written from the drawing thread, so every access locks on it.
		/// </summary>
		public static readonly List<string> Log = new List<string>();
		public byte Value;
		public byte[] Data;
		/// <summary>
		/// Screen position of the cell's origin, indexed by drawing layer; the maps here use at
		/// most two layers.
		/// </summary>
		public Vector2[] At = new Vector2[2];

		/// <summary>
		/// The map hands over the rest of the cell's saved bytes as data: after a save of four
		/// copies of the value, Value gets the first and Data the other three.
		/// </summary>
		public override void Load(BinaryReader reader, byte[] data)
		{
			Value = reader.ReadByte();
			Data = data;
		}

		public override void Save(BinaryWriter writer)
		{
			writer.Write(new[] { Value, Value, Value, Value });
		}

		public override void Draw(UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics g, int layer, MapDrawingOptions options)
		{
			// The world position of the local origin is where this cell's top-left corner lands on
			// screen for this layer.
			At[layer] = g.Transform.TransformPointToWorld(new Vector2());
			lock (Log) Log.Add(layer.ToString());
		}

		/// <summary>
		/// Polls every 20 ms and fails the test after 10 seconds.
		/// </summary>
		internal static void WaitFor(Func<bool> condition)
		{
			var sw = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(sw.ElapsedMilliseconds < 10000, "timed out");
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Fills the window with segments -2..1, created without slots, the cell at global (x, y)
		/// holding 10*(x+4)+(y+4).
		/// </summary>
		internal static Map<ByteCell> Fill(Map<ByteCell> map, string folder)
		{
			// Example with 2 by 2 segments: segment -1,1, cell 0,0 is global -2,2 and holds 10*2+6
			// = 26. With that size the globals run from -4 to 3, so values stay within 0..77.
			var segmentSize = map.DrawingOptions.SegmentSize;
			// Segment files are named md_x_y.rmd inside this folder; the trailing separator is
			// part of the prefix.
			map.StandardFolderForSegmentFiles = folder + Path.DirectorySeparatorChar;
			for (int sy = -2; sy < 2; sy++)
				for (int sx = -2; sx < 2; sx++)
				{
					var seg = map.CreateSegment(3, null, new Point(sx, sy));
					for (int x = 0; x < segmentSize.Width; x++)
						for (int y = 0; y < segmentSize.Height; y++)
							seg[x, y] = new ByteCell { Value = (byte)(10 * (sx * segmentSize.Width + x + 4) + sy * segmentSize.Height + y + 4) };
				}
			return map;
		}

		internal static string TempFolder()
		{
			var dir = Path.Combine(Path.GetTempPath(), "map2d-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}

	public class Map2DCoordinateTests
	{
		[Fact]
		public void MapPosOptimizeCarriesCellsIntoSegments()
		{
			// 16 cells carry into one segment, and -3 borrows one: 16,-3 becomes segment 1,-1 with
			// cell 0,13.
			var p = new MapPos(new Point(0, 0), new Point(16, -3));
			p.Optimize(new Size(16, 16));
			Assert.True(p == new MapPos(new Point(1, -1), new Point(0, 13)));
			p = new MapPos(new Point(0, 0), new Point(35, -16));
			p.Optimize(new Size(16, 16));
			Assert.True(p == new MapPos(new Point(2, -1), new Point(3, 0)));
			p = new MapPos(new Point(0, 0), new Point(15, 0));
			p.Optimize(new Size(16, 16));
			Assert.True(p == new MapPos(new Point(0, 0), new Point(15, 0)));
			// From 0,0/5,4 to 1,0/2,2 with 16 by 16 segments: x = 16+2-5 = 13, y = 2-4 = -2.
			Assert.Equal(new Size(13, -2), MapPos.DistSize(new MapPos(new Point(0, 0), new Point(5, 4)), new MapPos(new Point(1, 0), new Point(2, 2)), new Size(16, 16)));
		}

		[Fact]
		public void MapPosFKeepsTheFractionAndConvertsByCeiling()
		{
			var p = new MapPosF(new Point(0, 0), new PointF(17.5f, -1.5f));
			p.Optimize(new Size(16, 16));
			// 17.5 gives segment 1 with 1.5 left; -1.5 borrows a segment and gives 14.5; the
			// fraction is kept.
			Assert.True(p == new MapPosF(new Point(1, -1), new PointF(1.5f, 14.5f)));
			// x = 2*16 + 1 - 2.5 = 30.5.
			Assert.Equal(new SizeF(30.5f, 0), MapPosF.DistSize(new MapPosF(new Point(1, 0), new PointF(2.5f, 0)), new MapPosF(new Point(3, 0), new PointF(1, 0)), new Size(16, 16)));
			// Converting rounds up: 1.2 gives 2 and -1.2 gives -1.
			Assert.True((MapPos)new MapPosF(new Point(0, 0), new PointF(1.2f, -1.2f)) == new MapPos(new Point(0, 0), new Point(2, -1)));
			p = new MapPosF(new Point(0, 0), new PointF(-0.5f, 2.5f));
			p.Optimize(new Size(16, 16));
			Assert.True(p == new MapPosF(new Point(-1, 0), new PointF(15.5f, 2.5f)));
		}

		[Fact]
		public void MapRectSortsCornersAndContainsItsEdges()
		{
			var a = new MapPos(new Point(2, 0), new Point(5, 1));
			var b = new MapPos(new Point(0, 0), new Point(3, 7));
			var r = new MapRect(a, b);
			// Corners are sorted per axis: Pos1 takes x from b and y from a, and Pos2 the larger
			// of each.
			Assert.True(r.Pos1 == new MapPos(new Point(0, 0), new Point(3, 1)));
			Assert.True(r.Pos2 == new MapPos(new Point(2, 0), new Point(5, 7)));
			Assert.True(r == new MapRect(b, a));
			// With 10 by 10 segments: x = 2*10+5-3 = 22, y = 7-1 = 6.
			Assert.Equal(new Size(22, 6), r.GetSize(new Size(10, 10)));
			// Both edges count as inside; cells left of x 3 in segment 0 or right of x 5 in
			// segment 2 do not.
			Assert.True(r.Contains(new Point(0, 0), new Point(3, 1)));
			Assert.True(r.Contains(new Point(1, 0), new Point(0, 4)));
			Assert.False(r.Contains(new Point(0, 0), new Point(2, 4)));
			Assert.False(r.Contains(new Point(2, 0), new Point(6, 4)));
			// The one-argument form tests a segment: 3 lies beyond the last segment, 2.
			Assert.False(r.Contains(new Point(3, 0)));
		}
	}

	public class Map2DSegmentTests
	{
		/// <summary>
		/// A map of 2×2 segments filled by ByteCell.Fill, its files in a temp folder; cells need the
		/// engine initialised (DefaultStyleProfile reads MainGraphic.Manager).
		/// </summary>
		static void WithMap(Action<Map<ByteCell>, string> act)
		{
			EngineRun.Initialized(() =>
			{
				var dir = ByteCell.TempFolder();
				// 100 by 100 view over 2 by 2 segments; the map is disposed and its folder deleted
				// even when the check fails.
				var map = ByteCell.Fill(new Map<ByteCell>(new VisualOptions(new PointF(), new SizeF(100, 100)), new MapDrawingOptions(1, new Size(2, 2), new SizeF(10, 10), new SizeF(1, 1))), dir);
				try
				{
					act(map, dir);
				}
				finally
				{
					map.Dispose();
					Directory.Delete(dir, true);
				}
			});
		}

		[Fact]
		public void CreateSegmentPlacesByLocationAndIndexerFindsCells()
		{
			WithMap((map, dir) =>
			{
				for (int x = 0; x < 4; x++)
					for (int y = 0; y < 4; y++)
						Assert.Equal(new Point(x - 2, y - 2), map.GetSlot(new Point(x, y)).Location);
				Assert.Equal(10 * 2 + 6, map[new MapPos(new Point(-1, 1), new Point(0, 0))].Value);
				map[new MapPos(new Point(1, 1), new Point(1, 1))] = new ByteCell { Value = 7 };
				Assert.Equal(7, map.GetSlot(new Point(3, 3))[1, 1].Value);
				// Segment 5,0 is not in the window, so the indexer gives null.
				Assert.Null(map[new MapPos(new Point(5, 0), new Point(0, 0))]);
				using (var plain = new Map<ByteCell>(new VisualOptions(new PointF(), new SizeF(1, 1)), map.DrawingOptions))
					Assert.Equal(Path.Combine(System.Windows.Forms.Application.StartupPath, "md_1_-2.rmd"), plain.GetSegmentLocationPath(new Point(1, -2)));
			});
		}

		[Fact]
		public void SegmentsLeavingTheWindowAreSavedAndLoadedBackOnReturn()
		{
			WithMap((map, dir) =>
			{
				// Slot 2,2 is segment 0,0, so the cleared cell is global 0,1, which comes back
				// with Value 0 below.
				map.GetSlot(new Point(2, 2))[0, 1] = null;
				// A position far from every segment pushes all 16 out, and each is saved to its
				// own file.
				map.MoveToPosition(new MapPosF(new Point(40, 40), new PointF()));
				Assert.Null(map.GetSlot(new Point(2, 2)));
				ByteCell.WaitFor(() => Directory.GetFiles(dir, "md_*.rmd").Length == 16);
				// Every file must reach the full 36 bytes a saved segment takes.
				ByteCell.WaitFor(() => Directory.GetFiles(dir).All(f => new FileInfo(f).Length == 4 * 5 + 4 + 4 * 3));

				map.MoveToPosition(new MapPosF(new Point(0, 0), new PointF()));
				// Back at the origin every slot must be filled again from its file.
				ByteCell.WaitFor(() => Enumerable.Range(0, 16).All(i => map.GetSlot(new Point(i % 4, i / 4)) != null));
				for (int x = -4; x < 4; x++)
					for (int y = -4; y < 4; y++)
					{
						var pos = new MapPos(new Point(0, 0), new Point(x, y));
						// Optimize splits the global x,y into segment and cell, for example -3,1
						// into segment -2,0, cell 1,1.
						pos.Optimize(new Size(2, 2));
						var cell = map[pos];
						byte value = (byte)(x == 0 && y == 1 ? 0 : 10 * (x + 4) + y + 4);
						Assert.Equal(value, cell.Value);
						Assert.Equal(new[] { value, value, value }, cell.Data);
					}
				// Segments made by Fill have empty meta, which survives the round trip.
				Assert.Equal(new byte[0], map.GetSlot(new Point(0, 0)).Meta);
			});
		}

		[Fact]
		public void SegmentsSteppingOutAndStraightBackReturn()
		{
			WithMap((map, dir) =>
			{
				// Moving one segment away and straight back while saving and loading are still
				// running must not lose any segment.
				map.MoveToPosition(new MapPosF(new Point(-1, 0), new PointF()));
				map.MoveToPosition(new MapPosF(new Point(0, 0), new PointF()));
				ByteCell.WaitFor(() => Enumerable.Range(0, 16).All(i => map.GetSlot(new Point(i % 4, i / 4)) != null));
			});
		}

		[Fact]
		public void AnEditSurvivesSteppingOutAndStraightBack()
		{
			WithMap((map, dir) =>
			{
				map.SaveMap();
				// Start from complete files so that a later change can only come from saving on
				// the way out.
				ByteCell.WaitFor(() => Directory.GetFiles(dir).Length == 16 && Directory.GetFiles(dir).All(f => new FileInfo(f).Length == 4 * 5 + 4 + 4 * 3));
				var pos = new MapPos(new Point(-2, -2), new Point(0, 0));
				map[pos] = new ByteCell { Value = 42 };
				map.MoveToPosition(new MapPosF(new Point(1, 0), new PointF()));
				map.MoveToPosition(new MapPosF(new Point(0, 0), new PointF()));
				ByteCell.WaitFor(() => map[pos] != null);
				Assert.Equal(42, map[pos].Value);
				// Byte 24 of the file holds the first cell's Value; it must be 42, so the edited
				// segment was saved again when it left the view.
				Assert.Equal(42, File.ReadAllBytes(Path.Combine(dir, "md_-2_-2.rmd"))[4 * 5 + 4]);
			});
		}

		[Fact]
		public void AMoveWaitsForTheSegmentBeingLoadedSoALiveEditStays()
		{
			WithMap((map, dir) =>
			{
				var path = map.GetSegmentLocationPath;
				var entered = new ManualResetEvent(false);
				var moved = new ManualResetEvent(false);
				bool scanned = false, armed = false;
				// Holds the worker when it looks up segment (-2,-2) to load it, until the map has moved.
				map.GetSegmentLocationPath = p =>
				{
					// Segment 2,1 is looked up once the move to 1,0 has brought it into view.
					if (p == new Point(2, 1))
						scanned = true;
					if (armed && p == new Point(-2, -2))
					{
						armed = false;
						entered.Set();
						// The one-second cap keeps the worker from waiting forever if the test
						// fails before releasing it.
						moved.WaitOne(1000);
					}
					return path(p);
				};
				map.SaveMap();
				ByteCell.WaitFor(() => Directory.GetFiles(dir).Length == 16 && Directory.GetFiles(dir).All(f => new FileInfo(f).Length == 4 * 5 + 4 + 4 * 3));
				map.MoveToPosition(new MapPosF(new Point(1, 0), new PointF()));
				ByteCell.WaitFor(() => scanned);
				var pos = new MapPos(new Point(-1, -2), new Point(0, 0));
				// Segment -1,-2 stays in view at both positions, so this edit is live the whole
				// time.
				map[pos] = new ByteCell { Value = 42 };
				armed = true;
				map.MoveToPosition(new MapPosF(new Point(0, 0), new PointF()));
				Assert.True(entered.WaitOne(5000));
				// This move happens while the worker is held in the load of segment -2,-2.
				map.MoveToPosition(new MapPosF(new Point(1, 0), new PointF()));
				moved.Set();
				Thread.Sleep(300);
				// At position 1,0 slot 0,0 holds segment -1,-2, and the held load must not have
				// replaced it or its edit.
				Assert.Equal(new Point(-1, -2), map.GetSlot(new Point(0, 0)).Location);
				Assert.Equal(42, map[pos].Value);
			});
		}

		[Fact]
		public void ACorruptSegmentFileStaysEmptyAndIsClosed()
		{
			WithMap((map, dir) =>
			{
				map.MoveToPosition(new MapPosF(new Point(40, 40), new PointF()));
				ByteCell.WaitFor(() => Directory.GetFiles(dir, "md_*.rmd").Length == 16 && Directory.GetFiles(dir).All(f => new FileInfo(f).Length == 4 * 5 + 4 + 4 * 3));
				var path = Path.Combine(dir, "md_-2_-2.rmd");
				// Six zero bytes cannot be read as a segment.
				File.WriteAllBytes(path, new byte[6]);
				map.MoveToPosition(new MapPosF(new Point(0, 0), new PointF()));
				ByteCell.WaitFor(() => Enumerable.Range(1, 15).All(i => map.GetSlot(new Point(i % 4, i / 4)) != null));
				Assert.Null(map.GetSlot(new Point(0, 0)));
				// Rewriting the file checks that the map has let go of it.
				File.WriteAllBytes(path, new byte[0]);
			});
		}

		[Fact]
		public void DisposeLetsTheSegmentBeingSavedFinish()
		{
			WithMap((map, dir) =>
			{
				var write = map.WriteBinaryDataToFile;
				var started = new ManualResetEvent(false);
				// Every write is delayed 300 ms, so Dispose is called while a segment is still
				// being written.
				map.WriteBinaryDataToFile = (d, w) => { started.Set(); Thread.Sleep(300); write(d, w); };
				map.SaveMap();
				Assert.True(started.WaitOne(5000));
				map.Dispose();
				// Once Dispose returns, the file of segment -2,-2 must hold all 36 bytes.
				Assert.Equal(4 * 5 + 4 + 4 * 3, new FileInfo(Path.Combine(dir, "md_-2_-2.rmd")).Length);
			});
		}

		[Fact]
		public void SaveMapReplacesALongerOldFile()
		{
			WithMap((map, dir) =>
			{
				var path = Path.Combine(dir, "md_0_0.rmd");
				// A 100-byte file must be cut down to the new 36 bytes, not merely overwritten at
				// its start.
				File.WriteAllBytes(path, new byte[100]);
				map.SaveMap();
				ByteCell.WaitFor(() => Directory.GetFiles(dir).Length == 16 && new FileInfo(path).Length == 4 * 5 + 4 + 4 * 3);
			});
		}
	}

	public class Map2DWindowTests
	{
		/// <summary>
		/// Written from the drawing thread by the sprite and read by the test.
		/// </summary>
		static Vector2 spriteAt;

		/// <summary>
		/// Runs a window with a map at a quarter of it, half its size (relative options), zoom 2 on
		/// 10-pixel cells, two layers, ActualLocation (1.5, 2.5) in segment (0,0), a sprite at
		/// cell (3, 1) and a sprite in a list that marks the end of each frame; act gets the map,
		/// the sprite, the window and the map's centre.
		/// </summary>
		static void RunMap(Action<Map<ByteCell>, Sprite<ByteCell>, System.Windows.Forms.Form, Vector2> act)
		{
			Map<ByteCell> map = null;
			Sprite<ByteCell> sprite = null;
			var dir = ByteCell.TempFolder();
			// Cells are 20 pixels on screen (10 at zoom 2), and segments are 4 by 4 cells.
			var options = EngineRun.Options();
			options.Size = new Size(640, 480);
			EngineRun.Run(options, init =>
			{
				var layer = init.NewLayer(init.NewSegment("map2d"));
				map = ByteCell.Fill(new Map<ByteCell>(new VisualOptions(new PointF(0.25f, 0.25f), new SizeF(0.5f, 0.5f), true, new PointF(), new SizeF(1, 1)),
					new MapDrawingOptions(2, new Size(4, 4), new SizeF(10, 10), new SizeF(2, 2))), dir);
				// The location 1.5,2.5 is drawn at the map's centre, which Place relies on.
				map.MoveToPosition(new MapPosF(new Point(0, 0), new PointF(1.5f, 2.5f)), false);
				sprite = new Sprite<ByteCell>(new MapPosF(new Point(0, 0), new PointF(3, 1)), new SizeF(10, 10), map, (s, g) =>
				{
					spriteAt = g.Transform.TransformPointToWorld(new Vector2());
					lock (ByteCell.Log) ByteCell.Log.Add("sprite");
				});
				map.Sprites.SimpleSprites.Add(sprite);
				// The sprite in SpriteLists is drawn last in each frame, so its "end" closes the
				// frame in Log.
				map.Sprites.SpriteLists.Add(new List<Sprite<ByteCell>> { new Sprite<ByteCell>(new MapPosF(), new SizeF(1, 1), map, (s, g) =>
				{
					lock (ByteCell.Log) ByteCell.Log.Add("end");
				}) });
				layer.Add(map);
			}, form =>
			{
				try
				{
					act(map, sprite, form, new Vector2(MainGraphic.Display.Size.X / 2, MainGraphic.Display.Size.Y / 2));
				}
				finally
				{
					map.Dispose();
				}
			});
			// Deleted only after the window has closed and the map has been disposed.
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// The log of one whole frame, up to its "end".
		/// </summary>
		static List<string> Frame()
		{
			lock (ByteCell.Log) ByteCell.Log.Clear();
			// Two "end" entries guarantee one whole frame between them, even when the first frame
			// after clearing was already under way.
			ByteCell.WaitFor(() => { lock (ByteCell.Log) return ByteCell.Log.Count(e => e == "end") >= 2; });
			lock (ByteCell.Log)
			{
				int start = ByteCell.Log.IndexOf("end") + 1;
				// For a log of 1, sprite, end, 0, 0, 1, 1, sprite, end: start is 3, and the range
				// 0, 0, 1, 1, sprite, end is returned.
				return ByteCell.Log.GetRange(start, ByteCell.Log.IndexOf("end", start) - start + 1);
			}
		}

		/// <summary>
		/// Where the cell at global (x, y) belongs: ActualLocation at the map's centre, 20 pixels a
		/// cell.
		/// </summary>
		static Vector2 Place(Vector2 centre, float x, float y)
		{
			// Cell 1,2 lies half a cell up and left of the location: centre + (-10, -10).
			return centre + new Vector2((x - 1.5f) * 20, (y - 2.5f) * 20);
		}

		[Fact]
		public void DrawsLayerByLayerAroundTheLocationThenTheSprites()
		{
			RunMap((map, sprite, form, centre) =>
			{
				var frame = Frame();
				int n = frame.Count(e => e == "0");
				Assert.True(n > 20);
				// Every visible cell on layer 0, then the same count on layer 1, then the sprites.
				Assert.Equal(Enumerable.Repeat("0", n).Concat(Enumerable.Repeat("1", n)).Concat(new[] { "sprite", "end" }), frame);
				Assert.Equal(Place(centre, 1, 2), map[new MapPos(new Point(0, 0), new Point(1, 2))].At[1]);
				// Segment -1,0, cell 1,0 is global x -4+1 = -3.
				Assert.Equal(Place(centre, -3, 0), map[new MapPos(new Point(-1, 0), new Point(1, 0))].At[0]);
				Assert.Equal(Place(centre, 3, 1), spriteAt);
				// The cells from the centre to each edge at 20 pixels, rounded up, plus 2.
				Assert.Equal(new Size(2 + (int)Math.Ceiling(centre.X / 2 / 10), 2 + (int)Math.Ceiling(centre.Y / 2 / 10)), map.MaxSize());
			});
		}

		[Fact]
		public void ClickReportsTheCellDrawnUnderThePointer()
		{
			RunMap((map, sprite, form, centre) =>
			{
				Frame();
				var clicks = new List<MapPos>();
				map.MDownCell += (pos, e) => clicks.Add(pos);
				// The first point maps to cell 2.75,0.75, so cell 2,0. The second maps to x -2.25,
				// y -0.9, which lies in segment -1,-1. The third, 5,5, lies outside the map area,
				// which starts a quarter in.
				var points = new[] { new Point((int)centre.X + 25, (int)centre.Y - 35), new Point((int)centre.X - 75, (int)centre.Y - 68), new Point(5, 5) };
				foreach (var p in points)
					EngineTests.Click(form, p.X, p.Y);
				Assert.Equal(2, clicks.Count);
				Assert.True(clicks[1].SegmentPos == new Point(-1, -1));
				for (int i = 0; i < 2; i++)
				{
					var at = map[clicks[i]].At[0];
					// The clicked cell's 20-pixel square, as drawn on layer 0, must contain the
					// pointer.
					Assert.InRange(points[i].X, at.X, at.X + 19.99f);
					Assert.InRange(points[i].Y, at.Y, at.Y + 19.99f);
				}
			});
		}

		[Fact]
		public void HiddenMapNeitherDrawsNorTakesClicks()
		{
			RunMap((map, sprite, form, centre) =>
			{
				int clicks = 0;
				map.MDownCell += (pos, e) => clicks++;
				map.Visible = false;
				// The waits let any frame in progress finish before the log is cleared, then check
				// that nothing more is drawn.
				Thread.Sleep(200);
				lock (ByteCell.Log) ByteCell.Log.Clear();
				Thread.Sleep(200);
				lock (ByteCell.Log) Assert.Empty(ByteCell.Log);
				EngineTests.Click(form, (int)centre.X, (int)centre.Y);
				Assert.Equal(0, clicks);
			});
		}

		[Fact]
		public void SpriteMovesAcrossSegmentsAndLeavesTheView()
		{
			RunMap((map, sprite, form, centre) =>
			{
				sprite.Move(new SizeF(-4.5f, 0));
				// 3 - 4.5 = -1.5 borrows a 4-cell segment: segment -1, cell 2.5.
				Assert.True(sprite.Location == new MapPosF(new Point(-1, 0), new PointF(2.5f, 1)));
				Frame();
				Assert.Equal(Place(centre, -1.5f, 1), spriteAt);
				// 40 cells to the right takes the sprite out of the view, so frames no longer draw
				// it.
				sprite.Move(new SizeF(40, 0));
				Assert.False(sprite.IsVisible());
				Assert.DoesNotContain("sprite", Frame());
			});
		}
	}
}
