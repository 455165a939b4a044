using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using UseFullFunctions.Engines.UltimativeGraficEngine;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus;
using EGraphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Tests.GraficEngine
{
	/// <summary>
	/// Runs the engine in tests. MainGraphic allows one Init a process, so each run clears that mark
	/// first; everything else goes through the engine's own calls.
	/// </summary>
	internal static class EngineRun
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public static DisplayOptions Options()
		{
			return new DisplayOptions("Test", "Test", "", false, true, new GdiGraphicsManager(), new Size(320, 240));
		}

		/// <summary>
		/// Init only: the window is made but not shown.
		/// </summary>
		static void Init(DisplayOptions options, Action<Initialisator> init)
		{
			typeof(MainGraphic).GetField("AlreadyInit", Any).SetValue(null, false);
			MainGraphic.Init(options, init);
		}

		/// <summary>
		/// Init only, act, then the manager (and the window it made) disposed.
		/// </summary>
		public static void Initialized(Action act)
		{
			Init(Options(), init => { });
			try
			{
				act();
			}
			finally
			{
				MainGraphic.Manager.Dispose();
			}
		}

		/// <summary>
		/// Init and Start on a UI thread of their own; act runs on the test thread while the window is
		/// open, then the window is closed as its close button would. Returns when Start has returned.
		/// </summary>
		public static void Run(DisplayOptions options, Action<Initialisator> init, Action<Form> act)
		{
			Exception failed = null;
			// What the window's message loop catches (Mono prints it and goes on) fails the test too.
			System.Threading.ThreadExceptionEventHandler caught = (s, e) => failed = failed ?? e.Exception;
			var ui = new Thread(() =>
			{
				Application.ThreadException += caught;
				try
				{
					Init(options, init);
					MainGraphic.Start(MainGraphic.GetKeyByIndex(0));
				}
				catch (Exception e)
				{
					failed = e;
				}
				finally
				{
					Application.ThreadException -= caught;
				}
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			Form form = null;
			try
			{
				for (int i = 0; i < 200 && failed == null && (form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible)) == null; i++)
					Thread.Sleep(25);
				if (form == null)
					throw new TimeoutException("no window", failed);
				Thread.Sleep(200);
				act(form);
			}
			finally
			{
				if (form != null)
					form.Invoke((Action)form.Close);
				if (!ui.Join(5000))
					throw new TimeoutException("Start did not return");
			}
			if (failed != null)
				throw new Exception("UI thread failed", failed);
		}

		/// <summary>
		/// Calls a protected On… method of the window on its thread, as WinForms does for real input.
		/// </summary>
		public static void Raise(Form form, string method, EventArgs e)
		{
			form.Invoke((Action)(() => form.GetType().GetMethod(method, Any, null, new[] { e.GetType() }, null).Invoke(form, new object[] { e })));
		}

		/// <summary>
		/// The dispose worker with every element of the managers idle for 20 s: its passes until one
		/// frees nothing (a pass skips the element after each one it frees). Clones of the style
		/// templates belong to the manager the templates were made with, an earlier test's one.
		/// </summary>
		public static void DisposeWorkerPass(params GraphicsManager[] managers)
		{
			foreach (GraphicsManager manager in managers.Distinct())
				DisposeWorkerPass(manager);
		}

		static void DisposeWorkerPass(GraphicsManager manager)
		{
			var items = (List<IDisposable>)typeof(GraphicsManager).GetField("DisposingList", Any).GetValue(manager);
			foreach (var e in items.OfType<GraphicElement>().ToList())
				typeof(GraphicElement).GetField("LastUsed", Any).SetValue(e, Environment.TickCount - 20000);
			int count;
			do
			{
				count = items.Count;
				typeof(GraphicsManager).GetMethod("ExecuteDisposeWorkerTask", Any).Invoke(manager, new object[] { null });
			} while (items.Count < count);
		}

		public static Bitmap Filled(Color color, int w, int h)
		{
			var bmp = new Bitmap(w, h);
			using (var g = System.Drawing.Graphics.FromImage(bmp))
				g.Clear(color);
			return bmp;
		}

		/// <summary>
		/// An off-screen image of the manager, cleared white, and its graphics.
		/// </summary>
		public static Bitmap Canvas(GraphicsManager manager, int w, int h, out EGraphics g)
		{
			var bmp = new Bitmap(w, h);
			g = manager.CreateImage(bmp).GetGraphics();
			g.Clear(Color.White);
			return bmp;
		}
	}
}
