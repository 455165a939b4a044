/*
 * Tests of the SubElements controls and of boxes in a running window. Run builds one segment
 * "main" with a cell over the whole window and lets build add to it. It then opens the window and
 * runs act, raising mouse and key input through the form's own protected handlers. Values are
 * captured in locals and most assertions run after the window has closed. Frames waits for the
 * cell to draw a few more times before screen pixels are read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using UseFullFunctions.Engines.UltimativeGraficEngine;
using UseFullFunctions.Engines.UltimativeGraficEngine.Boxes;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus;
using UseFullFunctions.Engines.UltimativeGraficEngine.Keyboard;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Maths.Vector;
using Xunit;
using Button = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.Button;
using Label = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.Label;
using ListBox = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.ListBox;
using TextBox = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.TextBox;
using ProgressBar = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.ProgressBar;
using TrackBar = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.TrackBar;

namespace UseFullFunctions.Tests.GraficEngine
{
	/// <summary>
	/// The SubElements controls and the boxes in a window, input raised through the window's own handlers.
	/// </summary>
	public class SubElementsTests
	{
		Segment segment;
		Form form;
		/// <summary>
		/// Counted by the cell's Draw handler on the drawing thread.
		/// </summary>
		int frames;

		/// <summary>
		/// One window with one cell over all of it; build adds to the cell, act runs while it is open.
		/// </summary>
		void Run(Action<Initialisator, Cell> build, Action act)
		{
			EngineRun.Run(EngineRun.Options(), init =>
			{
				segment = init.NewSegment("main");
				MainGraphic.ActiveKey = "main";
				Cell cell = EngineTests.NewCell(0, 0, 320, 240);
				cell.Draw += (s, g) => frames++;
				init.NewLayer(segment, cell);
				build(init, cell);
			}, f => { form = f; act(); });
		}

		void Frames()
		{
			int start = frames;
			// Waits for three more frames, at most 200 times 20 ms.
			for (int i = 0; i < 200 && frames < start + 3; i++)
				Thread.Sleep(20);
		}

		void Mouse(string method, int x, int y)
		{
			EngineRun.Raise(form, method, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		/// <summary>
		/// Presses at the first point, moves through the others and releases at the last.
		/// </summary>
		void Drag(params int[] xy)
		{
			// Example: Drag(155,20, 155,45, 155,70) presses at 155,20, moves to 155,45 and then
			// 155,70, and releases at 155,70.
			Mouse("OnMouseDown", xy[0], xy[1]);
			for (int i = 2; i < xy.Length; i += 2)
				Mouse("OnMouseMove", xy[i], xy[i + 1]);
			Mouse("OnMouseUp", xy[xy.Length - 2], xy[xy.Length - 1]);
		}

		void Type(string keys)
		{
			foreach (char c in keys)
				EngineRun.Raise(form, "OnKeyPress", new KeyPressEventArgs(c));
		}

		[Fact]
		public void PasswordBoxMasksItsTextAndShowsItsEye()
		{
			TextBox box = null;
			var seen = new List<bool>();
			Run((init, cell) =>
			{
				box = cell.SubElements.Add(new TextBox("", new PointF(10, 10), new SizeF(150, 30), cell));
				box.MaskChars = true;
			}, () =>
			{
				Frames();
				// The click starts editing, so the typed keys go to the box.
				EngineTests.Click(form, 50, 25);
				Type("ab");
				Frames();
				// A masked character is drawn in black where the text starts.
				Assert.Equal(Color.Black.ToArgb(), EngineTests.Screen(form, 25, 25).ToArgb());
				// The eye sits at the box's right end (x 150); hovering shows it, pressing reveals
				// the text and releasing hides it again.
				Mouse("OnMouseMove", 150, 25);
				seen.Add(box.ShowEye);
				Mouse("OnMouseDown", 150, 25);
				seen.Add(box.ShowPasswordChars);
				Mouse("OnMouseUp", 150, 25);
				seen.Add(box.ShowPasswordChars);
			});
			Assert.Equal("ab", box.Text);
			Assert.Equal(new[] { true, true, false }, seen);
		}

		[Fact]
		public void NormalKeyCatcherGetsKeysWhileNoTextBoxIsEdited()
		{
			TextBox box = null;
			string normal = "";
			Run((init, cell) =>
			{
				box = cell.SubElements.Add(new TextBox("", new PointF(10, 10), new SizeF(150, 30), cell));
				var catcher = new KeyCatcher();
				catcher.KPress += c => { normal += c; return true; };
				segment.KeyManagment.Normal.Add(catcher);
			}, () =>
			{
				// "a" comes before any box is edited and goes to the catcher. The click makes the
				// box take "b", Enter ends editing, and "c" goes back to the catcher.
				Type("a");
				EngineTests.Click(form, 50, 25);
				Type("b");
				EngineRun.Raise(form, "OnKeyDown", new KeyEventArgs(System.Windows.Forms.Keys.Enter));
				Type("c");
			});
			Assert.Equal("b", box.Text);
			Assert.Equal("ac", normal);
		}

		[Fact]
		public void SecondTextBoxInACellTakesClicksAndKeys()
		{
			TextBox first = null, second = null;
			Run((init, cell) =>
			{
				first = cell.SubElements.Add(new TextBox("", new PointF(10, 10), new SizeF(150, 30), cell));
				second = cell.SubElements.Add(new TextBox("", new PointF(10, 50), new SizeF(150, 30), cell));
			}, () =>
			{
				// y 65 lies in the second box (50..80), not the first.
				EngineTests.Click(form, 50, 65);
				Type("x");
				EngineTests.Click(form, 50, 25);
				Type("y");
			});
			Assert.Equal("y", first.Text);
			Assert.Equal("x", second.Text);
		}

		[Fact]
		public void ButtonPanelChildrenAwayFromItsOriginDrawAndTakeClicks()
		{
			var log = new List<string>();
			ButtonPanel panel = null;
			Run((init, cell) =>
			{
				var a = new Button("A", new PointF(10, 10), new SizeF(50, 30), b => log.Add("A"));
				var b2 = new Button("B", new PointF(80, 60), new SizeF(50, 30), b => log.Add("B"));
				b2.Ground.SetStyle(CellGroundStyle.SingleColor, Color.Red);
				panel = cell.SubElements.Add(new ButtonPanel(new PointF(100, 50), new SizeF(150, 100), a, b2));
			}, () =>
			{
				Frames();
				// b2 sits at panel 100,50 plus 80,60, so 180..230 by 110..140 on screen. The first
				// click hits B and the second hits A (110..160 by 60..90).
				Assert.Equal(Color.Red.ToArgb(), EngineTests.Screen(form, 190, 130).ToArgb());
				EngineTests.Click(form, 190, 130);
				EngineTests.Click(form, 135, 75);
				// Inside the panel but on neither button: the log is unchanged, yet the panel ends
				// up Selected.
				EngineTests.Click(form, 200, 60);
			});
			Assert.Equal(new[] { "B", "A" }, log);
			Assert.True(panel.Selected);
		}

		[Fact]
		public void ScaledCellWithAPortOffsetTakesClicksWhereItsButtonIsDrawn()
		{
			int clicked = 0;
			var seen = new List<int>();
			Run((init, cell) =>
			{
				// 200 x 100 on screen show a 100 x 50 port moved by -20,-10: the button at 40,20 (40 x 20)
				// is drawn at 100 + 2 * (40 - 20), 110 + 2 * (20 - 10), that is x 140..220, y 130..170.
				Cell port = new Cell(new VisualOptions(new PointF(100, 110), new SizeF(200, 100), new PointF(-20, -10), new SizeF(100, 50)));
				init.NewLayer(segment, port);
				port.SubElements.Add(new Button("B", new PointF(40, 20), new SizeF(40, 20), b => clicked++))
					.Ground.SetStyle(CellGroundStyle.SingleColor, Color.Red);
			}, () =>
			{
				Frames();
				Assert.Equal(Color.Red.ToArgb(), EngineTests.Screen(form, 210, 134).ToArgb());
				EngineTests.Click(form, 210, 134);
				seen.Add(clicked);
				// 230,175 lies outside the drawn button (140..220 by 130..170), so the count stays
				// 1.
				EngineTests.Click(form, 230, 175);
				seen.Add(clicked);
			});
			Assert.Equal(new[] { 1, 1 }, seen);
		}

		[Fact]
		public void ScaledCellWithAPortOffsetCutsItsButtonsAtItsEdge()
		{
			Run((init, cell) =>
			{
				// The same view shows the port from x 20 on: a button at 0,30 (30 x 10) would lie at
				// x 60..120, y 150..170, and only its part from the view's left edge at x 100 shows.
				Cell port = new Cell(new VisualOptions(new PointF(100, 110), new SizeF(200, 100), new PointF(-20, -10), new SizeF(100, 50)));
				init.NewLayer(segment, port);
				port.SubElements.Add(new Button("", new PointF(0, 30), new SizeF(30, 10)))
					.Ground.SetStyle(CellGroundStyle.SingleColor, Color.Blue);
			}, () =>
			{
				Frames();
				Assert.Equal(Color.Blue.ToArgb(), EngineTests.Screen(form, 110, 160).ToArgb());
				// x 80 lies left of the view's edge at 100.
				Assert.NotEqual(Color.Blue.ToArgb(), EngineTests.Screen(form, 80, 160).ToArgb());
			});
		}

		[Fact]
		public void ListBoxBarDragScrollsAndItemsTakeClicksWhereTheyShow()
		{
			ListBox list = null;
			int clicked = -1;
			Run((init, cell) =>
			{
				list = cell.SubElements.Add(new ListBox(new PointF(10, 10), new SizeF(150, 100), new SizeF(140, 300)));
				for (int i = 0; i < 10; i++)
				{
					int n = i;
					list.Content.Add(new Button("Item " + i, new PointF(0, i * 30), new SizeF(80, 25), b => clicked = n));
				}
			}, () =>
			{
				// The thumb (30 high) sits at the top of the bar at x 150..160; dragging it 50 down
				// scrolls by 50 * 300 / 100.
				Drag(155, 20, 155, 45, 155, 70);
				// Content y = 45 - 10 + 150 = 185 falls in item 6 (180..205), and x 20 within its
				// 80 width.
				EngineTests.Click(form, 30, 45);
			});
			Assert.Equal(150f, list.Content.Offset.Y);
			Assert.Equal(6, clicked);
		}

		[Fact]
		public void LabelsInAScrolledListStayVisible()
		{
			bool? visible = null;
			Run((init, cell) =>
			{
				var list = cell.SubElements.Add(new ListBox(new PointF(10, 10), new SizeF(150, 100), new SizeF(140, 300)));
				var label = list.Content.Add(new Label("Label", new PointF(0, 150), new SizeF(80, 25)));
				// Asks GDI+ whether the label's rectangle is inside the clip; at offset 120 the
				// label at 150 shows 30 pixels into the list.
				label.Draw += (s, g) => visible = ((GdiGraphics)g).graphics.IsVisible(new RectangleF(label.Location, label.Size));
				list.Content.Offset = new PointF(0, 120);
			}, Frames);
			Assert.True(visible);
		}

		[Fact]
		public void ListBoxHandsMovesAndReleasesInContentCoordinates()
		{
			TrackBar bar = null;
			Vector2 released = new Vector2();
			Run((init, cell) =>
			{
				var list = cell.SubElements.Add(new ListBox(new PointF(100, 50), new SizeF(200, 100), new SizeF(190, 300)));
				bar = list.Content.Add(new TrackBar(new PointF(0, 130), new SizeF(180, 40), 0, 0, 100));
				// The trackbar (content y 130..170) shows at 50 + 130 - 100 = 80..120 on screen.
				list.Content.Offset = new PointF(0, 100);
				list.Content.MUp += (p, e) => { released = p; return true; };
			}, () =>
			{
				// x 190 is content 90; with a 5-wide thumb travelling 170, (90 - 5) / 170 is half
				// the range, so the value is 50.
				Drag(105, 105, 190, 105);
				// The release at 140,130 is content 40, 130 - 50 + 100 = 180.
				Drag(140, 130, 140, 130);
			});
			Assert.Equal(50f, bar.Value);
			Assert.Equal("40,180", released.X + "," + released.Y);
		}

		[Fact]
		public void SwitchButtonRaisesChangedOnClickAndOnDragAcross()
		{
			var log = new List<bool>();
			Run((init, cell) => cell.SubElements.Add(new SwitchButton(new PointF(10, 10), new SizeF(100, 30), s => log.Add(s.Selected))), () =>
			{
				EngineTests.Click(form, 20, 25);
				// The click and both drags each raise Changed once, alternating the state.
				Drag(100, 25, 60, 25, 20, 25);
				Drag(20, 25, 60, 25, 100, 25);
			});
			Assert.Equal(new[] { false, true, false }, log);
		}

		[Fact]
		public void VerticalSwitchButtonPutsItsBarAtTheBottom()
		{
			Run((init, cell) =>
			{
				var sw = cell.SubElements.Add(new SwitchButton(new PointF(10, 10), new SizeF(30, 100)));
				sw.SwipeStyle.Vertical = true;
				sw.Selected = false;
			}, () =>
			{
				Frames();
				// The bar (5 wide) lies at offset 100 - 2 * 5 plus its width: y 10 + 95.
				Assert.Equal(Color.Green.ToArgb(), EngineTests.Screen(form, 15, 105).ToArgb());
			});
		}

		[Fact]
		public void ChoiseButtonWithPinLabelsTakesTheClickedSegment()
		{
			var log = new List<int>();
			Run((init, cell) =>
			{
				for (int i = 1; i <= 3; i++)
					StaticRessources.Strings.AddOrSetEntry(1313, i, "Pin " + i, 0);
				// Three pins split the 240 width into 80-pixel parts: x 200 (content 190) picks 2,
				// and the drag from part 0 to part 1 reports 0 then 1.
				var choise = cell.SubElements.Add(new ChoiseButton(new string[0], new PointF(10, 10), new SizeF(240, 30), c => log.Add(c.SelectedIndex)));
				for (int i = 1; i <= 3; i++)
					choise.TextPin.Add(new SmartPin(1313, i));
			}, () =>
			{
				EngineTests.Click(form, 200, 25);
				Drag(20, 25, 130, 25);
			});
			// The pins live in the global string store, so they are removed again.
			for (int i = 1; i <= 3; i++)
				StaticRessources.Strings.RemoveEntry(1313, i);
			Assert.Equal(new[] { 2, 0, 1 }, log);
		}

		[Fact]
		public void TrackBarDragSetsItsValueAndRaisesValueChanged()
		{
			var log = new List<float>();
			Run((init, cell) =>
			{
				var bar = cell.SubElements.Add(new TrackBar(new PointF(10, 10), new SizeF(200, 40), 0, 0, 100));
				bar.ValueChanged += (b, v) => log.Add(v);
			}, () => Drag(60, 40, 110, 40));
			// The bar (5 wide) travels 200 - 2 * 5: x 110 is (110 - 10 - 5) / 190 of the range.
			Assert.Equal(new[] { 50f }, log);
		}

		[Fact]
		public void ProgressBarFillsToItsValue()
		{
			Run((init, cell) => cell.SubElements.Add(new ProgressBar(new PointF(10, 10), new SizeF(200, 30), 0, 25, 100)), () =>
			{
				Frames();
				// 25 of 100 fills 50 of the 200 pixels from x 10, so x 55 is filled and x 70 is
				// not.
				Assert.Equal(Color.Green.ToArgb(), EngineTests.Screen(form, 55, 25).ToArgb());
				Assert.NotEqual(Color.Green.ToArgb(), EngineTests.Screen(form, 70, 25).ToArgb());
			});
		}

		/// <summary>
		/// A box layer over the cell; its content is made relative, so it takes its size from the box.
		/// </summary>
		Box NewBox(Initialisator init, float x, float y, float w, float h)
		{
			// The content begins 30 pixels below the box's top, which is why it is 30 shorter than
			// the box.
			return init.NewBoxLayer(segment, new VisualOptions(new PointF(x, y), new SizeF(w, h)),
				new VisualOptions(PointF.Empty, new SizeF(1, 1), true, PointF.Empty, new SizeF(w, h - 30)));
		}

		[Fact]
		public void BoxRestoresTheTransformItFound()
		{
			float x = -1;
			Run((init, cell) =>
			{
				// The cell leaves a translation of 7 behind; the box layer drawn next must hand it
				// on unchanged.
				cell.Draw += (s, g) => { g.Transform.Normalize(); g.Transform.TranslateTransform(7, 0); };
				NewBox(init, 10, 10, 200, 100);
				Cell top = EngineTests.NewCell(0, 0, 1, 1);
				// Normalizing here keeps the next frame from stacking the translation.
				top.Draw += (s, g) => { x = g.Transform.TransformPointToWorld(new Vector2()).X; g.Transform.Normalize(); };
				init.NewLayer(segment, top);
			}, Frames);
			Assert.Equal(7f, x);
		}

		[Fact]
		public void HiddenBoxDrawsNothing()
		{
			int drawn = 0;
			Run((init, cell) =>
			{
				Box box = NewBox(init, 10, 10, 200, 100);
				box.Content.Draw += (s, g) => drawn++;
				box.Visible = false;
			}, Frames);
			Assert.Equal(0, drawn);
		}

		[Fact]
		public void BoxContentTakesClicksWhereItIsDrawn()
		{
			int clicked = 0;
			Run((init, cell) => NewBox(init, 5, 5, 300, 200).Content.SubElements.Add(new Button("in box", new PointF(10, 140), new SizeF(80, 25), b => clicked++)),
				() => EngineTests.Click(form, 25, 5 + 30 + 150));
			Assert.Equal(1, clicked);
		}

		[Fact]
		public void ClickOutsideABoxAfterOneInsideLeavesItsButtons()
		{
			// The box's content stayed the active cell and took the next click in window coordinates.
			int clicked = 0;
			Run((init, cell) => NewBox(init, 100, 80, 200, 100).Content.SubElements.Add(new Button("in box", new PointF(10, 10), new SizeF(80, 25), b => clicked++)), () =>
			{
				// The button shows at 110..190 by 120..145, so only this first click hits it.
				EngineTests.Click(form, 120, 130);
				EngineTests.Click(form, 20, 20);
			});
			Assert.Equal(1, clicked);
		}

		[Fact]
		public void ButtonInABoxThatSwitchesTheSegmentLeavesTheNewSegmentsClicks()
		{
			// The box took the active cell of the segment its button switched to.
			int clicked = 0;
			Run((init, cell) =>
			{
				NewBox(init, 100, 80, 200, 100).Content.SubElements.Add(new Button("go", new PointF(10, 10), new SizeF(80, 25), b => MainGraphic.ActiveKey = "second"));
				Cell other = EngineTests.NewCell(0, 0, 320, 240);
				other.SubElements.Add(new Button("second", new PointF(110, 120), new SizeF(80, 25), b => clicked++));
				init.NewLayer(init.NewSegment("second"), other);
			}, () =>
			{
				EngineTests.Click(form, 120, 130);
				// The same point now hits the second segment's button at 110..190 by 120..145.
				EngineTests.Click(form, 120, 130);
			});
			Assert.Equal("second", MainGraphic.ActiveKey);
			Assert.Equal(1, clicked);
		}

		[Fact]
		public void BoxShownByAButtonPressTakesTheReleaseAndStaysModal()
		{
			Box box = null;
			int behind = 0;
			Run((init, cell) =>
			{
				box = NewBox(init, 50, 50, 200, 100);
				box.MainLayer.Visible = false;
				cell.SubElements.Add(new Button("Open", new PointF(10, 10), new SizeF(80, 30), b => box.Show()));
				cell.MDown += (p, e) => { behind++; return false; };
			}, () =>
			{
				EngineTests.Click(form, 20, 20);
				Frames();
				// 280,200 lies outside the box (50..250 by 50..150), yet the cell behind it must
				// not get the press.
				EngineTests.Click(form, 280, 200);
			});
			Assert.True(box.MainLayer.Visible);
			Assert.Equal(0, behind);
		}

		[Fact]
		public void AutoReposCentresTheBoxInTheClientArea()
		{
			Box box = null;
			Size client = Size.Empty;
			Run((init, cell) => box = NewBox(init, 0, 0, 100, 50), () =>
			{
				form.Invoke((Action)(() => form.ClientSize = new Size(300, 200)));
				client = form.ClientSize;
			});
			// The form's actual client size is read back; for 300 by 200 the box lands at 100,75.
			Assert.Equal(new PointF((client.Width - 100) / 2f, (client.Height - 50) / 2f), box.Options.Location);
		}

		[Fact]
		public void AClickRunsTheActiveCellsHandlersOnce()
		{
			int downs = 0;
			Run((init, cell) => cell.MDown += (p, e) => { downs++; return false; }, () =>
			{
				EngineTests.Click(form, 200, 100);
				EngineTests.Click(form, 200, 100);
			});
			// Two clicks must give exactly two downs, not one per handler path.
			Assert.Equal(2, downs);
		}
	}
}
