/*
 * Drives the engine end to end. A window runs on its own UI thread through EngineRun, and the
 * tests check what appears on screen and how mouse and key input reaches cells, sub-elements and
 * key catchers. Screen reads one pixel of the real screen at a client point, so it only gives the
 * window's colour while the window is shown and uncovered. Click and Raise call the form's
 * protected On… methods on the UI thread. The last two tests run without a shown window, on an
 * off-screen canvas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using UseFullFunctions.Engines.UltimativeGraficEngine;
using UseFullFunctions.Engines.UltimativeGraficEngine.Boxes;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus;
using UseFullFunctions.Engines.UltimativeGraficEngine.Helper;
using UseFullFunctions.Engines.UltimativeGraficEngine.Keyboard;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Maths.Vector;
using Xunit;
using EGraphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;
using EFont = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Font;
using Form = System.Windows.Forms.Form;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using KeyPressEventArgs = System.Windows.Forms.KeyPressEventArgs;
using MouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace UseFullFunctions.Tests.GraficEngine
{
	public class EngineTests
	{
		/// <summary>
		/// The colour the window shows at a point of its client area.
		/// </summary>
		internal static Color Screen(Form form, int x, int y)
		{
			// PointToScreen runs on the UI thread through Invoke, because the form belongs to that
			// thread.
			Point p = (Point)form.Invoke((Func<Point>)(() => form.PointToScreen(new Point(x, y))));
			using (var bmp = new Bitmap(1, 1))
			{
				// CopyFromScreen takes a single pixel from the screen, so anything lying over the
				// window changes the result.
				using (var g = System.Drawing.Graphics.FromImage(bmp))
					g.CopyFromScreen(p, Point.Empty, new Size(1, 1));
				return bmp.GetPixel(0, 0);
			}
		}

		internal static Cell NewCell(float x, float y, float w, float h)
		{
			return new Cell(new VisualOptions(new PointF(x, y), new SizeF(w, h)));
		}

		/// <summary>
		/// A click is a down and then an up at the same point, each with one click count.
		/// </summary>
		internal static void Click(Form form, int x, int y, MouseButtons button = MouseButtons.Left)
		{
			EngineRun.Raise(form, "OnMouseDown", new MouseEventArgs(button, 1, x, y, 0));
			EngineRun.Raise(form, "OnMouseUp", new MouseEventArgs(button, 1, x, y, 0));
		}

		[Fact]
		public void StartShowsTheVisibleLayersEachFrame()
		{
			// hiddenFrames counts draws of a full-window cell on an invisible layer; it must stay
			// 0.
			int frames = 0, hiddenFrames = 0;
			var drawn = new ManualResetEventSlim();
			EngineRun.Run(EngineRun.Options(), init =>
			{
				Segment segment = init.NewSegment("main");
				Cell cell = NewCell(10, 10, 100, 50);
				cell.Ground.SetStyle(CellGroundStyle.SingleColor, Color.Red);
				// Set on the third frame, so the asserts run after several frames rather than the
				// first.
				cell.Draw += (s, g) => { if (++frames == 3) drawn.Set(); };
				init.NewLayer(segment, cell);
				Cell hidden = NewCell(0, 0, 320, 240);
				hidden.Draw += (s, g) => hiddenFrames++;
				init.NewLayer(segment, hidden).Visible = false;
			}, form =>
			{
				Assert.True(drawn.Wait(5000));
				// (50, 30) is inside the red cell at (10, 10) sized 100×50; (150, 100) is outside
				// it and is expected white.
				Assert.Equal(Color.Red.ToArgb(), Screen(form, 50, 30).ToArgb());
				Assert.Equal(Color.White.ToArgb(), Screen(form, 150, 100).ToArgb());
			});
			Assert.Equal(0, hiddenFrames);
		}

		[Fact]
		public void BoxLayerDrawsAndItsCloseButtonTakesTheClick()
		{
			Box box = null;
			int closed = 0;
			EngineRun.Run(EngineRun.Options(), init =>
			{
				Segment segment = init.NewSegment("main");
				init.NewLayer(segment, NewCell(0, 0, 320, 240));
				// Box at (50, 50) sized 200×100 with a 200×70 content area; the asserts read blue
				// at y 75 and gray at y 120 inside it.
				box = init.NewBoxLayer(segment, new VisualOptions(new PointF(50, 50), new SizeF(200, 100)), new VisualOptions(PointF.Empty, new SizeF(200, 70)));
				box.Titel.Text = "Title";
				box.TitelButtons.Add(new BoxTitelButtonClose(p => { closed++; box.Hide(); }));
			}, form =>
			{
				Assert.Equal(Color.Blue.ToArgb(), Screen(form, 120, 75).ToArgb());
				Assert.Equal(Color.Gray.ToArgb(), Screen(form, 120, 120).ToArgb());
				// The close button is the rightmost of the header: x 215..245, y 50..70.
				Click(form, 230, 60);
			});
			// The handler ran exactly once, and its Hide left the box's main layer invisible.
			Assert.Equal(1, closed);
			Assert.False(box.MainLayer.Visible);
		}

		[Fact]
		public void WindowInputReachesCellsElementsAndKeyCatchers()
		{
			var log = new List<string>();
			// Normal takes presses and system takes key downs; primary is only added inside act,
			// to take the second press.
			var normal = new KeyCatcher();
			var system = new KeyCatcher();
			var primary = new KeyCatcher();
			normal.KPress += c => { log.Add("normal " + c); return true; };
			system.KDown += k => { log.Add("system " + (int)k); return true; };
			primary.KPress += c => { log.Add("primary " + c); return true; };
			Segment segment = null;
			EngineRun.Run(EngineRun.Options(), init =>
			{
				segment = init.NewSegment("main");
				Cell cell = NewCell(0, 0, 320, 240);
				cell.SubElements.Add(new Button("B", new PointF(10, 10), new SizeF(100, 30), b => log.Add("clicked")));
				// Moves of the X server's own pointer over the new window are left out
				cell.MMove += (p, e) => { if (p.X == 200) log.Add(e + " " + p.X + "," + p.Y); return true; };
				// Logs the MouseEvents value and the point; the log expects "Right, Up 201,150".
				cell.MUp += (p, e) => { log.Add(e + " " + p.X + "," + p.Y); return true; };
				init.NewLayer(segment, cell);
				segment.KeyManagment.Normal.Add(normal);
				segment.KeyManagment.System.Add(system);
			}, form =>
			{
				EngineRun.Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 50, 20, 0));
				EngineRun.Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 200, 150, 0));
				EngineRun.Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 201, 150, 0));
				EngineRun.Raise(form, "OnKeyPress", new KeyPressEventArgs('x'));
				EngineRun.Raise(form, "OnKeyDown", new KeyEventArgs(System.Windows.Forms.Keys.F5));
				// Adding primary with the token "top" sends the next press to it instead of to the
				// normal catcher.
				segment.KeyManagment.Primary.Add(primary, "top");
				EngineRun.Raise(form, "OnKeyPress", new KeyPressEventArgs('y'));
			});
			segment.KeyManagment.System.Remove(system);
			// 116 is the int value of Keys.F5; the log order follows the order the events were
			// raised.
			Assert.Equal(new[] { "clicked", "Move 200,150", "Right, Up 201,150", "normal x", "system 116", "primary y" }, log);
		}

		[Fact]
		public void PrimaryCatcherLeavesByAnEqualToken()
		{
			// The token was compared by reference, so a boxed number never matched and the catcher stayed.
			var log = new List<string>();
			var normal = new KeyCatcher();
			var primary = new KeyCatcher();
			normal.KPress += c => { log.Add("normal " + c); return true; };
			primary.KPress += c => { log.Add("primary " + c); return true; };
			Segment segment = null;
			EngineRun.Run(EngineRun.Options(), init =>
			{
				segment = init.NewSegment("main");
				init.NewLayer(segment, NewCell(0, 0, 320, 240));
				segment.KeyManagment.Normal.Add(normal);
				// Token is the int 7, boxed as an object.
				segment.KeyManagment.Primary.Add(primary, 7);
			}, form =>
			{
				EngineRun.Raise(form, "OnKeyPress", new KeyPressEventArgs('x'));
				// Removed with a separately boxed 7, so only equality, not reference identity, can
				// match it.
				segment.KeyManagment.Primary.Remove(7);
				EngineRun.Raise(form, "OnKeyPress", new KeyPressEventArgs('y'));
			});
			// x goes to primary while it is registered; y reaches normal only after primary is
			// removed.
			Assert.Equal(new[] { "primary x", "normal y" }, log);
		}

		[Fact]
		public void EachSubElementDrawsAndTakesAClick()
		{
			var log = new List<string>();
			Bitmap blue = EngineRun.Filled(Color.Blue, 100, 30);
			var elements = new Dictionary<string, SubElement>();
			int frames = 0;
			var drawn = new ManualResetEventSlim();
			var options = EngineRun.Options();
			// Larger window so three rows of four 100×100 cells fit at 120-pixel steps.
			options.Size = new Size(480, 360);
			EngineRun.Run(options, init =>
			{
				Segment segment = init.NewSegment("main");
				MainGraphic.ActiveKey = "main";
				var image = MainGraphic.Manager.CreateImage(blue);
				var list = new ListBox(PointF.Empty, new SizeF(100, 60), new SizeF(90, 200));
				list.Content.Add(new Button("in list", new PointF(0, 0), new SizeF(80, 20), b => log.Add("list")));
				var panel = new ButtonPanel(PointF.Empty, new SizeF(100, 60));
				panel.SelectedChanged += p => log.Add("panel");
				var all = new SubElement[]
				{
					new Button("Button", PointF.Empty, new SizeF(100, 30), b => log.Add("button")),
					new Label("Label", PointF.Empty, new SizeF(100, 30)),
					new ImageBox(image, PointF.Empty, new SizeF(100, 30)),
					new ImageButton(image, PointF.Empty, new SizeF(100, 30), b => log.Add("image")),
					new ToogleButton("Toogle", PointF.Empty, new SizeF(100, 30), b => log.Add("toogle " + b.Selected)),
					new ChoiseButton(new[] { "a", "b" }, PointF.Empty, new SizeF(100, 30), b => log.Add("choise " + b.SelectedIndex)),
					new SwitchButton(PointF.Empty, new SizeF(100, 30)),
					panel,
					list,
					new ProgressBar(PointF.Empty, new SizeF(100, 30), 0, 50, 100),
					new TrackBar(PointF.Empty, new SizeF(100, 40), 0, 5, 10),
					new TextBox("", PointF.Empty, new SizeF(100, 30), null),
				};
				var layer = init.NewLayer(segment);
				for (int i = 0; i < all.Length; i++)
				{
					// Cell i sits at column i % 4 and row i / 4, 120 pixels apart; for example i =
					// 6 lands at (240, 120).
					Cell cell = layer.Add(NewCell(i % 4 * 120, i / 4 * 120, 100, 100));
					cell.SubElements.Add(all[i]);
					// Keyed by type name, so the asserts after Run can reach the SwitchButton,
					// TrackBar and TextBox.
					elements[all[i].GetType().Name] = all[i];
				}
				layer.Cells[0].Draw += (s, g) => { if (++frames == 3) drawn.Set(); };
			}, form =>
			{
				Assert.True(drawn.Wait(5000));
				// (250, 10) lies in cell 2, the ImageBox showing the blue bitmap.
				Assert.Equal(Color.Blue.ToArgb(), Screen(form, 250, 10).ToArgb());
				for (int i = 0; i < 12; i++)
					// The SwitchButton flips on a click near its bar, the list's item lies at its top.
					Click(form, i % 4 * 120 + (i == 6 ? 15 : 75), i / 4 * 120 + (i == 8 ? 5 : 20));
				// After the clicks, 'o' and 'k' are expected to end up in the TextBox as "ok".
				EngineRun.Raise(form, "OnKeyPress", new KeyPressEventArgs('o'));
				EngineRun.Raise(form, "OnKeyPress", new KeyPressEventArgs('k'));
			});
			// Label, ImageBox, SwitchButton, ProgressBar, TrackBar and TextBox log nothing; the
			// others log in click order, so panel (cell 7) comes before list (cell 8).
			Assert.Equal(new[] { "button", "image", "toogle True", "choise 1", "panel", "list" }, log);
			Assert.False(elements["SwitchButton"].As<SwitchButton>().Selected);
			Assert.NotEqual(5f, elements["TrackBar"].As<TrackBar>().Value);
			Assert.Equal("ok", elements["TextBox"].As<TextBox>().Text);
		}

		[Fact]
		public void GraphicsManagerDrawsOffScreenWithTransformClipAndTexture()
		{
			var manager = new GdiGraphicsManager();
			EGraphics g;
			Bitmap bmp = EngineRun.Canvas(manager, 40, 40, out g);
			var texture = manager.CreateImage(EngineRun.Filled(Color.Blue, 2, 2));
			// Worked through: translating by (10, 10) and clipping to 0..10 leaves the 30×30 red
			// fill only on 10..20, so (15, 15) is red and (25, 25) stays white.
			g.Transform.TranslateTransform(10, 10);
			g.Clip.AppendClip(new RectangleF(0, 0, 10, 10));
			g.FillRectangle(manager.CreateBrush(Color.Red), 0, 0, 30, 30);
			g.Clip.RemoveClip();
			// The translation still holds after RemoveClip, so this fill lands on 30..35 and (32,
			// 32) is blue.
			g.FillRectangle(manager.CreateBrush(texture), 20, 20, 5, 5);
			// After Normalize the image at (0, 30) lands unshifted, so (2, 32) is blue.
			g.Transform.Normalize();
			g.DrawImage(texture, new RectangleF(0, 30, 5, 5));
			Vector2 size = g.MeasureString("Hello", manager.CreateFont(EFont.FontGenerics.SansSerif, 10));
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(15, 15).ToArgb());
			Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(25, 25).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(32, 32).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(2, 32).ToArgb());
			Assert.True(size.X > 10 && size.Y > 5);
			manager.Dispose();
			// Disposing the manager also disposes the image it made.
			Assert.True(texture.IsDisposed);
		}

		[Fact]
		public void RessourceStoresFeedGroundsAndRemoteAccessReachesElements()
		{
			var pin = new SmartPin(9100, 1);
			// A SmartPin rebuilt from LongId must keep the same Id2.
			Assert.Equal(pin.Id2, new SmartPin(pin.LongId).Id2);
			EngineRun.Initialized(() =>
			{
				StaticRessources.Colors.AddOrSetEntry(pin, Color.Green, 1);
				// The ground holds the pin, not a colour, so setting the entry to red changes what
				// the same ground draws next.
				var ground = CellGround.Create(CellGroundStyle.SingleColor, pin);
				EGraphics g;
				Bitmap bmp = EngineRun.Canvas(MainGraphic.Manager, 20, 20, out g);
				RemoteAccess.Visuals.DoDraw(ground, g, PointF.Empty, new Vector2(20, 20));
				Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
				StaticRessources.Colors.AddOrSetEntry(pin, Color.Red, 2);
				RemoteAccess.Visuals.DoDraw(ground, g, PointF.Empty, new Vector2(20, 20));
				Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
				int clicked = 0;
				var button = new Button("B", new PointF(0, 0), new SizeF(10, 10), b => clicked++);
				// DoMDown with Down | Left is expected to return true and to raise the button's
				// action once.
				Assert.True(RemoteAccess.SubElement.DoMDown(button, new Vector2(5, 5), MouseEvents.Down | MouseEvents.Left));
				Assert.Equal(1, clicked);
				// Removing the entry keeps the static store free of this pin for other tests.
				StaticRessources.Colors.RemoveEntry(pin);
			});
		}
	}
}
