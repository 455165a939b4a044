/*
 * Tests that segment, cell and language files written as text load into engine objects, along with
 * the string resource store they feed. Each test gets a fresh temp folder: the constructor creates
 * it, Write puts files in it, and Dispose deletes it with everything inside. LoadCell first makes
 * sure some segment is active and then runs a NormalCellLoader, whose Elements map lets tests
 * reach each named element. Worker is registered in the shared SegmentLoaderSystem.SegmentWorker
 * list and records every call the loader makes to it; tests remove it in a finally block so later
 * tests never see it. Most checks run inside EngineRun.Initialized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using UseFullFunctions.Engines.UltimativeGraficEngine;
using UseFullFunctions.Engines.UltimativeGraficEngine.Helper;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Integration.Options;
using UseFullFunctions.Maths.Vector;
using Xunit;
using Button = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.Button;
using EGraphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;
using FontStyle = UseFullFunctions.Engines.UltimativeGraficEngine.FontStyle;
using Label = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.Label;
using ListBox = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.ListBox;
using ProgressBar = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.ProgressBar;
using TextBox = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements.TextBox;

namespace UseFullFunctions.Tests.GraficEngine
{
	/// <summary>
	/// Segments, cells and languages read from files.
	/// </summary>
	public class LoadingTests : IDisposable
	{
		/// <summary>
		/// Keys before the first section set the cell itself, and each bracketed section creates
		/// one element. Sections with Parent=list add their Label to the list's content rather than
		/// to the cell and have no Name, so Elements holds exactly title, ok, input and list. The
		/// Button sits at 10,40 with size 100,30, so the point 20,50 used by the segment test falls
		/// on it.
		/// </summary>
		const string CellFile = "Size=300,200\nGroundStyle=SingleColor\nGroundColor=#0000FF\n" +
			"[Label(Name=title)]\nLocation=10,10\nSize=200,20\nText=Hello\n" +
			"[Button(Name=ok)]\nLocation=10,40\nSize=100,30\nTextPin=7,1\nGround.Style=SingleColor\nGround.Color=White\n" +
			"[TextBox(Name=input)]\nLocation=10,80\nSize=150,25\n" +
			"[ListBox(Name=list)]\nLocation=10,110\nSize=150,80\n" +
			"[Label(Parent=list)]\nText=One\n[Label(Parent=list)]\nText=Two\n";

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, and
		/// directory loads only see that test's files.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public LoadingTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Returns the full path so the result can be passed straight to a loader; a file written
		/// under a name the test already used replaces the old one.
		/// </summary>
		string Write(string name, string text)
		{
			string path = Path.Combine(dir, name);
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// A TextBox registers its keys with the active segment, so one is loaded and made active.
		/// </summary>
		NormalCellLoader LoadCell(string text, out Cell cell)
		{
			// A segment file holding only a key is enough to become active; it is loaded once and
			// then reused by later LoadCell calls in the same test.
			if (MainGraphic.SegmentCount == 0)
				MainGraphic.ActiveKey = SegmentLoaderSystem.LoadSegmentFile(Write("active.ini", "Segment.Key.Value=active")).Key;
			var loader = new NormalCellLoader();
			// A Guid file name lets one test call LoadCell twice without the second cell
			// overwriting the first.
			cell = loader.Load(Write(Guid.NewGuid() + ".cell", text));
			return loader;
		}

		/// <summary>
		/// The loader calls this only for segments whose key matches SegmentKey. Seen records the
		/// order LoadSegment, LoadCell, LoadFinish, and the Clicked handler attached to "ok" adds a
		/// final entry when the button is pressed later.
		/// </summary>
		class Worker : iSegementWorker
		{
			public object SegmentKey { get; set; }
			public List<string> Seen = new List<string>();
			public void LoadSegment(Segment segment) { Seen.Add("segment " + segment.LayerCount); }
			public void LoadCell(Cell cell, SegmentLoader.CellLoadOptions options)
			{
				// A cell without InfoKey gives an empty key, hence the double space in "cell  l".
				Seen.Add("cell " + options.InfoKey + " " + string.Join(",", options.Elements.Keys));
				if (options.Elements.ContainsKey("ok"))
					((Button)options.Elements["ok"]).Clicked += b => Seen.Add("clicked");
			}
			public void LoadFinish() { Seen.Add("finish"); }
		}

		/// <summary>
		/// Without a shown window: one more window made a later test's window catch a real pointer move.
		/// </summary>
		[Fact]
		public void SegmentFileLoadsItsLayersAndCellsAndTellsItsWorker()
		{
			Write("main.cell", CellFile);
			var worker = new Worker { SegmentKey = "main" };
			SegmentLoaderSystem.SegmentWorker.Add(worker);
			try
			{
				EngineRun.Initialized(() =>
				{
					// Two layers, the second hidden, and one cell on layer 0 tagged "start". The
					// worker has already seen "segment 2" at this point, but no cell yet.
					Segment segment = SegmentLoaderSystem.LoadSegmentFile(Write("main.ini", "Segment.Key.Value=main\nLayer.Count=2\n" +
						"[Layer(Index=1)]\nVisible=False\n[Cell]\nLayerIndex=0\nPath=main.cell\nInfoKey=start"));
					Assert.Equal(new[] { "segment 2" }, worker.Seen);
					MainGraphic.ActiveKey = "main";
					// With one segment this took the second one and threw.
					SegmentLoaderSystem.LoadAllCells();
					Assert.False(segment[1].Visible);
					Assert.Empty(segment[1].Cells);
					Assert.Single(segment[0].Cells);
					// 20,50 lies inside the ok button (10..110, 40..70), so the Clicked handler
					// attached by the worker appends "clicked".
					segment.MouseEvent(MouseEvents.Down | MouseEvents.Left, new Point(20, 50));
				});
			}
			finally
			{
				SegmentLoaderSystem.SegmentWorker.Remove(worker);
			}
			// Checked after the worker is removed, so the whole list shows the order: segment,
			// then cell with its element keys in file order, then finish, then the click.
			Assert.Equal(new[] { "segment 2", "cell start title,ok,input,list", "finish", "clicked" }, worker.Seen);
		}

		[Fact]
		public void CellWithoutInitLoadLoadsWithItsSegment()
		{
			Write("now.cell", "Size=10,10\n[Label(Name=l)]");
			// InitLoad=False, yet the cell is already on layer 0 right after the directory load
			// and the worker saw it; LoadAllCells then only adds "finish".
			Write("now.ini", "Segment.Key.Value=now\nLayer.Count=1\n[Cell]\nLayerIndex=0\nPath=now.cell\nInitLoad=False");
			var worker = new Worker { SegmentKey = "now" };
			SegmentLoaderSystem.SegmentWorker.Add(worker);
			try
			{
				EngineRun.Initialized(() =>
				{
					// Loads every segment file in the folder; Single picks the one keyed "now".
					Segment segment = SegmentLoaderSystem.LoadSegmentDirectory(dir, false).Single(s => "now".Equals(s.Key));
					Assert.Single(segment[0].Cells);
					Assert.Equal(new[] { "segment 1", "cell  l" }, worker.Seen);
					SegmentLoaderSystem.LoadAllCells();
					Assert.Equal("finish", worker.Seen.Last());
				});
			}
			finally
			{
				SegmentLoaderSystem.SegmentWorker.Remove(worker);
			}
		}

		[Fact]
		public void SegmentFileWithAnUnknownKeyTypeGivesNoSegment()
		{
			Write("known.ini", "Segment.Key.Value=known\nLayer.Count=1");
			// The key type name resolves to no type, so this file must give no segment.
			string unknown = Write("unknown.ini", "Segment.Key.Type=No.Such.KeyType\nSegment.Key.Value=unknown\nLayer.Count=1");
			var worker = new Worker { SegmentKey = "known" };
			SegmentLoaderSystem.SegmentWorker.Add(worker);
			try
			{
				EngineRun.Initialized(() =>
				{
					Assert.Null(SegmentLoaderSystem.LoadSegmentFile(unknown));
					// The directory load skips the unknown file and keeps only the known segment;
					// the worker, keyed "known", sees only that one.
					Assert.Equal(new object[] { "known" }, SegmentLoaderSystem.LoadSegmentDirectory(dir, false).Select(s => s.Key));
				});
			}
			finally
			{
				SegmentLoaderSystem.SegmentWorker.Remove(worker);
			}
			Assert.Equal(new[] { "segment 1" }, worker.Seen);
		}

		[Fact]
		public void TextBoxLoadsWithItsSegmentBeforeTheSegmentIsActive()
		{
			// The constructor ran the EditMode setter, which reads MainGraphic.Active.
			Write("typed.cell", "Size=100,50\n[TextBox]\nSize=90,25");
			EngineRun.Initialized(() =>
			{
				// No segment is active while the TextBox in typed.cell is constructed.
				MainGraphic.ActiveKey = null;
				Segment segment = SegmentLoaderSystem.LoadSegmentFile(Write("typed.ini", "Segment.Key.Value=typed\nLayer.Count=1\n[Cell]\nLayerIndex=0\nPath=typed.cell\nInitLoad=False"));
				Assert.IsType<TextBox>(segment[0].Cells.Single().SubElements.Single());
			});
		}

		[Fact]
		public void FontColourTakesAnHtmlColour()
		{
			EngineRun.Initialized(() =>
			{
				NormalCellLoader loader = LoadCell("[Label(Name=l)]\nFont.Color=#008000", out Cell cell);
				// #008000 is Green's ARGB value; the colours are compared through ToArgb because
				// Color equality also compares whether a colour is named, and a parsed colour is
				// not.
				Assert.Equal(Color.Green.ToArgb(), ((Label)loader.Elements["l"]).Font.Color.ToArgb());
			});
		}

		[Fact]
		public void CellFileCreatesItsElementsByName()
		{
			EngineRun.Initialized(() =>
			{
				NormalCellLoader loader = LoadCell(CellFile, out Cell cell);
				// The header keys set the cell: 300 by 200, single-colour ground in blue
				// (#0000FF).
				Assert.Equal(new SizeF(300, 200), cell.Options.Size);
				Assert.Equal(CellGroundStyle.SingleColor, cell.Ground.Style);
				Assert.Equal(Color.Blue.ToArgb(), ((Color)cell.Ground.StyleParameter).ToArgb());
				Assert.Equal(new[] { "title", "ok", "input", "list" }, loader.Elements.Keys);
				// The cell's SubElements hold only the top-level elements, in file order, which
				// matches Elements' order.
				Assert.Equal(loader.Elements.Values, cell.SubElements);
				Assert.Equal("Hello", ((Label)loader.Elements["title"]).Text);
				Assert.Equal(new PointF(10, 40), loader.Elements["ok"].Location);
				// TextPin=7,1 gives Id1 7 and Id2 1.
				Assert.Equal(7, ((Button)loader.Elements["ok"]).TextPin.Id1);
				Assert.Same(cell, ((TextBox)loader.Elements["input"]).Owner);
				Assert.Equal(new[] { "One", "Two" }, ((ListBox)loader.Elements["list"]).Content.SubElements.Select(e => ((Label)e).Text));
			});
		}

		/// <summary>
		/// Renders one element alone on a 100 by 30 canvas through RemoteAccess, so two buttons can
		/// be compared pixel for pixel.
		/// </summary>
		static Bitmap Draw(SubElement element)
		{
			EGraphics g;
			Bitmap bmp = EngineRun.Canvas(MainGraphic.Manager, 100, 30, out g);
			RemoteAccess.SubElement.DoDraw(element, g);
			return bmp;
		}

		[Fact]
		public void LanguageFileFeedsTheTextPins()
		{
			LanguageData language = new LanguageLoader().Load(Write("de.lang",
				"LanguageKey=de\nLanguageName=Deutsch\n[Lang]\n7,1=Weiter\n7,2=Zurück\n[Other]\n7,3=skipped"));
			Assert.Equal("de", language.LanguageKey);
			Assert.Equal("Deutsch", language.LanguageName);
			Assert.Equal("Zurück", language.LanguageStrings[7][2]);
			Assert.False(language.LanguageStrings[7].ContainsKey(3));
			// Loading a language also fills the global StaticRessources.Strings store, which text
			// pins draw from.
			Assert.Equal("Weiter", StaticRessources.Strings.GetEntry(new SmartPin(7, 1)).Data);

			EngineRun.Initialized(() =>
			{
				var pinned = new Button("", PointF.Empty, new SizeF(100, 30)) { TextPin = new SmartPin(7, 1) };
				Bitmap shown = Draw(pinned);
				// A button with empty text and pin 7,1 draws exactly like a button whose text is
				// "Weiter".
				Assert.Equal(Draw(new Button("Weiter", PointF.Empty, new SizeF(100, 30))).ToPixels(), shown.ToPixels());
				new LanguageLoader().Load(Write("en.lang", "[Lang]\n7,1=Next"));
				// After en.lang sets 7,1 to "Next", the same button draws differently, so the
				// pinned text is looked up at draw time.
				Assert.NotEqual(shown.ToPixels(), Draw(pinned).ToPixels());
			});
		}

		/// <summary>
		/// Every slot counts as valid; Validate fills Data from ID1, so pin 1,2 becomes "made 1".
		/// </summary>
		class Updater : RessourceUpdater<string>
		{
			public bool IsValid(RessourceSlot<string> slot) { return true; }
			public void Validate(RessourceSlot<string> slot) { slot.Data = "made " + slot.ID1; }
		}

		[Fact]
		public void RessourceStoreBuildsAMissingPinOnlyThroughItsUpdater()
		{
			var store = new RessourceManager<string>();
			var pin = new SmartPin(1, 2);
			store.AddEntry(pin, "a", 1);
			Assert.True(store.ExistsEntry(1, 2));
			// AddOrSetEntry on an existing pin returns the same slot and overwrites its data,
			// where AddEntry would throw.
			Assert.Same(store.GetEntry(pin), store.AddOrSetEntry(pin, "b", 2));
			Assert.Equal("b", store.GetEntry(pin).Data);
			Assert.Throws<ArgumentException>(() => store.AddEntry(pin, "c", 3));
			store.RemoveEntry(pin);
			Assert.False(store.ExistsEntry(pin));

			// A missing pin with no DefaultUpdater throws ArgumentNullException naming
			// DefaultUpdater.
			Assert.Equal("DefaultUpdater", Assert.Throws<ArgumentNullException>(() => store.GetEntry(pin)).ParamName);
			store.DefaultUpdater = new Updater();
			Assert.Equal("made 1", store.GetEntry(pin).Data);
			// The updater created the entry, so the store that was emptied by RemoveEntry holds
			// one again.
			Assert.Equal(1UL, store.RessourceCount);
		}

		[Fact]
		public void RessourceStoreDisposedAsIDisposableDisposesItsData()
		{
			var data = new MemoryStream();
			var store = new RessourceManager<MemoryStream>();
			store.AddEntry(1, 1, data, 1);
			// Disposing the store through its IDisposable interface disposes each stored value; a
			// disposed MemoryStream reports CanRead false.
			using ((IDisposable)store)
			{
			}
			Assert.False(data.CanRead);
		}

		[Fact]
		public void KeysAreConvertedToTheMemberTypesAndDefaultsApply()
		{
			EngineRun.Initialized(() =>
			{
				// Text values become bool, int, char, enum, float and object members. Keys that
				// are left out keep their defaults, checked below: EditDelay 640, IgnoreChars
				// "\b", Maximum 0, and empty text with no pin.
				NormalCellLoader loader = LoadCell("BlockMouse=True\nVisible=False\n" +
					"[TextBox(Name=t)]\nMaxLength=5\nEditChar=*\nMultiline=True\n" +
					"[ImageBox(Name=i)]\nDrawOption=Fill\n" +
					"[ProgressBar(Name=p)]\nVertical=True\nMinimum=1.5\n" +
					"[Button(Name=b)]\nMetaObject=meta\nText=Go\n[Button(Name=empty)]", out Cell cell);
				Assert.True(cell.BlockMouse);
				Assert.False(cell.Visible);
				var t = (TextBox)loader.Elements["t"];
				Assert.Equal(5, t.MaxLength);
				Assert.Equal('*', t.EditChar);
				Assert.True(t.Multiline);
				Assert.Equal(640, t.EditDelay);
				Assert.Equal("\b", t.IgnoreChars);
				Assert.Equal(DrawImageOptionss.Fill, ((ImageBox)loader.Elements["i"]).DrawOption);
				var p = (ProgressBar)loader.Elements["p"];
				Assert.True(p.Vertical);
				Assert.Equal(1.5f, p.Minimum);
				Assert.Equal(0f, p.Maximum);
				Assert.Equal("meta", ((Button)loader.Elements["b"]).MetaObject);
				Assert.Equal("Go", ((Button)loader.Elements["b"]).Text);
				Assert.Equal("", ((Button)loader.Elements["empty"]).Text);
				Assert.Null(((Button)loader.Elements["empty"]).TextPin);
				// "many" cannot become the int MaxLength, so the load throws FormatException.
				Assert.Throws<FormatException>(() => LoadCell("[TextBox]\nMaxLength=many", out cell));
			});
		}

		[Fact]
		public void SettersFillStylesUnderThePrefix()
		{
			string image = Path.Combine(dir, "tex.png");
			// A 4 by 4 green image serves both as the cell's ground texture and as the ImageBox
			// picture.
			EngineRun.Filled(Color.Green, 4, 4).Save(image);
			EngineRun.Initialized(() =>
			{
				NormalCellLoader loader = LoadCell("Size=20,20\nGroundStyle=Texture\nGroundImage=" + image + "\n" +
					"[Button(Name=b)]\nGround.Style=SingleColor\nGround.Color=Red\nFont.Size=20\nFont.Horz=Right\n" +
					"Border.Type=LinearBound\nBorder.Color=Blue\nBorder.Width=3\n" +
					"[ChoiseButton(Name=c)]\nText1=a\nText2=b\nTextPin=1,2\n" +
					"[ImageBox(Name=i)]\nImagePath=" + image + "\n" +
					"[SwitchButton(Name=s)]\nSwipeStyle.LineWidth=4", out Cell cell);
				// A texture ground from a file drew nothing.
				EGraphics g;
				Bitmap bmp = EngineRun.Canvas(MainGraphic.Manager, 40, 40, out g);
				// The ground is drawn over 20 by 20 of a 40 by 40 canvas: 10,10 lies inside and
				// shows the texture, 30,30 lies outside and stays white.
				RemoteAccess.Visuals.DoDraw(cell.Ground, g, PointF.Empty, new Vector2(20, 20));
				Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(30, 30).ToArgb());

				var b = (Button)loader.Elements["b"];
				Assert.Equal(Color.Red, (Color)b.Ground.StyleParameter);
				// Font.Size=20 must give a taller font than the default button font.
				Assert.True(b.Font.Font.Height > DefaultStyleProfile.ButtonFont.Font.Height);
				Assert.Equal(HorizontalAlligment.Right, b.Font.HorizontalAlligment);
				Assert.Equal(BorderStyleType.LinearBound, b.Border.Type);
				Assert.Equal(3f, ((BorderStyle.LinearBoundParam)b.Border.Parameter).Width);
				var c = (ChoiseButton)loader.Elements["c"];
				// Text1 and Text2 become the two entries of the ChoiseButton's Text, and
				// TextPin=1,2 becomes its single pin.
				Assert.Equal(new[] { "a", "b" }, c.Text);
				Assert.Equal(2, c.TextPin.Single().Id2);
				// ImagePath loads the 4-pixel-wide image as the content.
				Assert.Equal(4f, ((ImageBox)loader.Elements["i"]).Content.Width);
				Assert.Equal(4f, ((SwitchButton)loader.Elements["s"]).SwipeStyle.Line.Width);

				// A font file without a ColorPin key wiped the pin set in code.
				var font = FontStyle.GenericSansSerif(10, Color.Black);
				font.ColorPin = new SmartPin(3, 4);
				// The setter type is read from FontStyle's attribute and created through its
				// non-public constructor; SetData is then given an empty option search under the
				// "Font." prefix.
				var setter = (NormalCellSetter)Activator.CreateInstance(typeof(FontStyle).GetCustomAttribute<NormalCellSetterAttribute>().SetterType, true);
				setter.SetData("Font.", new OptionsCollection(true).GetSearch(), font);
				Assert.Equal(4, font.ColorPin.Id2);
			});
		}

		[Fact]
		public void ContainersTakeTheirChildrenThroughTheNamedMethod()
		{
			EngineRun.Initialized(() =>
			{
				// Parent names an element loaded earlier: inner goes into the panel, the Button
				// into the list's content, and last stays on the cell.
				NormalCellLoader loader = LoadCell("[ButtonPanel(Name=panel)]\nSize=100,100\n" +
					"[Label(Name=inner;Parent=panel)]\nText=in\n[ListBox(Name=list)]\n[Button(Parent=list)]\n[Label(Name=last)]", out Cell cell);
				var panel = (ButtonPanel)loader.Elements["panel"];
				Assert.Same(loader.Elements["inner"], panel.SubElements.Single());
				Assert.IsType<Button>(((ListBox)loader.Elements["list"]).Content.SubElements.Single());
				Assert.Equal(new[] { panel, loader.Elements["list"], loader.Elements["last"] }, cell.SubElements);
				// A parent must come before its children.
				Assert.Throws<KeyNotFoundException>(() => LoadCell("[Label(Parent=later)]\n[ListBox(Name=later)]", out cell));
			});
		}
	}

	static class BitmapPixels
	{
		/// <summary>
		/// Flattens the bitmap row by row: with a width of 100, index 250 reads x 50, y 2. xUnit
		/// compares the arrays element by element.
		/// </summary>
		public static int[] ToPixels(this Bitmap bmp)
		{
			return Enumerable.Range(0, bmp.Width * bmp.Height).Select(i => bmp.GetPixel(i % bmp.Width, i / bmp.Width).ToArgb()).ToArray();
		}
	}
}
