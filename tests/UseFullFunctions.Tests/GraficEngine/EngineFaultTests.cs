/*
 * Checks the graphics engine around disposal and drawing: closing the window, settings from an ini
 * file, controls and drawing after the dispose worker has freed pens, brushes and fonts, texture
 * grounds, images read from a file, and per-character text measuring. Tests that need a shown
 * window go through EngineRun.Run. Those that only need an initialised manager use
 * EngineRun.Initialized. The rest make their own GdiGraphicsManager and dispose it themselves.
 * Results are read as single pixels from an off-screen canvas or from the screen.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using UseFullFunctions.Engines.UltimativeGraficEngine;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus;
using UseFullFunctions.Engines.UltimativeGraficEngine.Helper;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Maths.Vector;
using Xunit;
using EFont = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Font;
using EGraphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Tests.GraficEngine
{
	public class EngineFaultTests
	{
		/// <summary>
		/// Smallest setup Start can show: segment "main" with one layer holding a 50×50 cell at the
		/// origin.
		/// </summary>
		static void OneCell(Initialisator init)
		{
			init.NewLayer(init.NewSegment("main"), EngineTests.NewCell(0, 0, 50, 50));
		}

		[Fact]
		public void ClosingTheWindowDisposesTheManager()
		{
			// Left to its finalizer, the manager closed the form from the finalizer thread: exit code 255.
			EngineRun.Run(EngineRun.Options(), OneCell, form => { });
			// Run returns only once Start has returned, so both must already be disposed here.
			Assert.True(MainGraphic.Manager.IsDisposed);
			Assert.True(MainGraphic.Display.IsDisposed);
		}

		[Fact]
		public void LoadFromIniWithoutAutoDisposeClosesCleanly()
		{
			// Stop stopped the dispose worker's timer, which Start never made without Render.AutoDispose.
			string file = Path.GetTempFileName();
			// Render.AutoDispose=false is the case under test; the other keys are read back
			// through the asserts and the window title.
			File.WriteAllText(file, "App.Title=Ini\nView.Width=300\nView.Height=200\nRender.ShowDebug=true\nRender.AutoDispose=false\n");
			try
			{
				DisplayOptions options = DisplayOptions.LoadFromIni(file);
				Assert.Equal(new Size(300, 200), options.Size);
				Assert.True(options.ShowDebug);
				Assert.IsType<GdiGraphicsManager>(options.MainGraphic);
				EngineRun.Run(options, OneCell, form => Assert.Equal("Ini", form.Text));
				Assert.True(MainGraphic.Manager.IsDisposed);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void ControlsMadeAfterTheWorkerFreedTheTemplatesWork()
		{
			// The template pens are never drawn, so the worker frees them; cloning them threw.
			EngineRun.Initialized(() =>
			{
				// The template's pen is freed by the worker pass before the SwitchButton and
				// TrackBar below are made.
				SwipeStyle template = DefaultStyleProfile.SwitchButtonSwipeStyle;
				EngineRun.DisposeWorkerPass(template.Line.Manager);
				Assert.True(template.Line.IsDisposed);
				var switchButton = new SwitchButton(PointF.Empty, new SizeF(100, 30));
				var trackBar = new TrackBar(new PointF(0, 40), new SizeF(100, 40), 0, 5, 10);
				EGraphics g;
				Bitmap bmp = EngineRun.Canvas(MainGraphic.Manager, 100, 80, out g);
				RemoteAccess.SubElement.DoDraw(switchButton, g);
				RemoteAccess.SubElement.DoDraw(trackBar, g);
				// (50, 15) is the middle of the 100×30 switch button, which is expected blue.
				Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(50, 15).ToArgb());
			});
		}

		[Fact]
		public void BrushesPensAndFontsFreedByTheWorkerDrawAgain()
		{
			// Drawing with a brush or pen the worker had freed threw on the drawing thread.
			EngineRun.Initialized(() =>
			{
				CellGround ground = CellGround.Create(CellGroundStyle.SingleColor, Color.Red);
				var trackBar = new TrackBar(PointF.Empty, new SizeF(100, 40), 0, 5, 10);
				trackBar.Border.SetType(BorderStyleType.LinearBound, new BorderStyle.LinearBoundParam(Color.Black, 1));
				EGraphics g;
				Bitmap bmp = EngineRun.Canvas(MainGraphic.Manager, 100, 80, out g);
				// Two rounds: the second one draws after the worker pass of the first has freed
				// the bar's pen and the font.
				for (int i = 0; i < 2; i++)
				{
					g.Clear(Color.White);
					RemoteAccess.Visuals.DoDraw(ground, g, new PointF(0, 50), new Vector2(100, 30));
					RemoteAccess.SubElement.DoDraw(trackBar, g);
					// Takes the manager of every element involved; DisposeWorkerPass drops
					// duplicates, so a manager given twice is run once.
					EngineRun.DisposeWorkerPass(MainGraphic.Manager, trackBar.Bar.Bar.Manager, trackBar.Font.Font.Manager);
					Assert.True(trackBar.Bar.Bar.IsDisposed && trackBar.Font.Font.IsDisposed);
				}
				// The ground is drawn at y 50 and is 30 high, so y 65 lies inside it; x 0 is
				// expected on the black border.
				Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(50, 65).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(0, 20).ToArgb());
				Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(50, 30).ToArgb());
			});
		}

		[Fact]
		public void TextureGroundDrawsItsImage()
		{
			// CellGround asked for a texture brush the manager did not have.
			EngineRun.Initialized(() =>
			{
				// The 2×2 blue bitmap is the texture; the ground covers 10×10 from the origin, so
				// (5, 5) is inside and (15, 15) stays canvas white.
				CellGround ground = CellGround.Create(CellGroundStyle.Texture, MainGraphic.Manager.CreateImage(EngineRun.Filled(Color.Blue, 2, 2)));
				EGraphics g;
				Bitmap bmp = EngineRun.Canvas(MainGraphic.Manager, 20, 20, out g);
				RemoteAccess.Visuals.DoDraw(ground, g, PointF.Empty, new Vector2(10, 10));
				Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(15, 15).ToArgb());
			});
		}

		[Fact]
		public void TextureGroundOfACellIsDrawnAtTheCell()
		{
			// The texture filled from the window's corner, not from the cell's place.
			var drawn = new System.Threading.ManualResetEventSlim();
			int frames = 0;
			EngineRun.Run(EngineRun.Options(), init =>
			{
				// Cell at (100, 60) sized 100×50: (150, 85) is its centre, and (20, 20) lies
				// outside it.
				Cell cell = EngineTests.NewCell(100, 60, 100, 50);
				cell.Ground.SetStyle(CellGroundStyle.Texture, MainGraphic.Manager.CreateImage(EngineRun.Filled(Color.Blue, 2, 2)));
				// Waiting for the third frame ensures the window has drawn the cell before the
				// screen is read.
				cell.Draw += (s, g) => { if (++frames == 3) drawn.Set(); };
				init.NewLayer(init.NewSegment("main"), cell);
			}, form =>
			{
				Assert.True(drawn.Wait(5000));
				Assert.Equal(Color.Blue.ToArgb(), EngineTests.Screen(form, 150, 85).ToArgb());
				Assert.NotEqual(Color.Blue.ToArgb(), EngineTests.Screen(form, 20, 20).ToArgb());
			});
		}

		[Fact]
		public void ImageFromAFileDrawsAndFreesTheFileWhenDisposed()
		{
			// The file stream handed to the bitmap was never closed.
			string file = Path.GetTempFileName();
			try
			{
				// The bitmap is disposed right after saving, so only the engine's image can still
				// hold the file.
				using (Bitmap blue = EngineRun.Filled(Color.Blue, 2, 2))
					blue.Save(file, System.Drawing.Imaging.ImageFormat.Png);
				var manager = new GdiGraphicsManager();
				EGraphics g;
				Bitmap bmp = EngineRun.Canvas(manager, 10, 10, out g);
				var image = manager.CreateImage(file);
				g.DrawImage(image, new RectangleF(0, 0, 5, 5));
				Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(2, 2).ToArgb());
				image.Dispose();
				// Opening with FileShare.None fails while any handle to the file remains, so this
				// line shows that image.Dispose released it.
				using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
				manager.Dispose();
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void MeasureCharInfoGivesEachCharacter()
		{
			// The format had no character ranges, and the entries were never stored.
			var manager = new GdiGraphicsManager();
			EGraphics g;
			EngineRun.Canvas(manager, 10, 10, out g);
			// Forty 'm's plus one 'i' give 41 characters; the last one is checked for its own text
			// and index.
			string text = new string('m', 40) + "i";
			TextInfo[] info = g.MeasureCharInfo(text, manager.CreateFont(EFont.FontGenerics.Monospace, 10));
			Assert.Equal(41, info.Length);
			Assert.All(info, i => Assert.True(i.Width > 0 && i.Line == 0));
			Assert.Equal('i', info[40].Text);
			Assert.Equal(40, info[40].Index);
			// The last entry's TotalWidth must equal the sum of all 41 widths to two decimal
			// places.
			Assert.Equal(info.Sum(i => i.Width), info[40].TotalWidth, 2);
			manager.Dispose();
		}
	}
}
