using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
	/// <summary>
	/// Contains the Options of an Display (the player-window)
	/// </summary>
	public sealed class DisplayOptions
	{
		/// <summary>
		/// The Name of the Application (for png?)
		/// </summary>
		public string Name;
		/// <summary>
		/// The Title of the DisplayWindow
		/// </summary>
		public string Title;
		/// <summary>
		/// The iconpath
		/// </summary>
		public string IconPath;

		/// <summary>
		/// whether the window is fullscreen
		/// </summary>
		public bool FullScreen;
		
		/// <summary>
		/// whether the window have a windows - titlebar and border
		/// </summary>
		public bool Border;
		/// <summary>
		/// whether the window ist sizeable
		/// </summary>
		public bool SizeAble = false;

		/// <summary>
		/// The Size of the DisplayWindow
		/// </summary>
		public Size Size;
		/// <summary>
		/// Which graphics-engine to use
		/// </summary>
		public GraphicsManager MainGraphic;

		/// <summary>
		/// The Options-File for additional values
		/// </summary>
		public OptionsCollection OptionsFile { get; private set; }

		/// <summary>
		/// whether to show debug information
		/// </summary>
		public bool ShowDebug = true;

		/// <summary>
		/// Create Options
		/// </summary>
		/// <param name="Name">The Name of the Application (for png?)</param>
		/// <param name="Title">The Title of the DisplayWindow</param>
		/// <param name="IconPath">The iconpath</param>
		/// <param name="FullScreen">whether the window is fullscreen</param>
		/// <param name="Border">whether the window have a windows - titlebar and border</param>
		[Obsolete()]
		public DisplayOptions(string Name, string Title, string IconPath, bool FullScreen, bool Border)
		{
			this.Name = Name;
			this.Title = Title;
			this.IconPath = IconPath;
			this.FullScreen = FullScreen;
			this.Border = Border;
			this.MainGraphic = new Graphic.GDIplus.GdiGraphicsManager();
		}

		/// <summary>
		/// Create Options
		/// </summary>
		/// <param name="Name">The Name of the Application (for png?)</param>
		/// <param name="Title">The Title of the DisplayWindow</param>
		/// <param name="IconPath">The iconpath</param>
		/// <param name="FullScreen">whether the window is fullscreen</param>
		/// <param name="Border">whether the window have a windows - titlebar and border</param>
		/// <param name="Size">The Size of the DisplayWindow</param>
		[Obsolete()]
		public DisplayOptions(string Name, string Title, string IconPath, bool FullScreen, bool Border,Size Size)
		{
			this.Name = Name;
			this.Title = Title;
			this.IconPath = IconPath;
			this.FullScreen = FullScreen;
			this.Border = Border;
			this.Size = Size;
			this.MainGraphic = new Graphic.GDIplus.GdiGraphicsManager();
		}

		/// <summary>
		/// Create Options
		/// </summary>
		/// <param name="Name">The Name of the Application (for png?)</param>
		/// <param name="Title">The Title of the DisplayWindow</param>
		/// <param name="IconPath">The iconpath</param>
		/// <param name="FullScreen">whether the window is fullscreen</param>
		/// <param name="Border">whether the window have a windows - titlebar and border</param>
		/// <param name="mainGraphic">Which graphics-engine to use</param>
		public DisplayOptions(string Name, string Title, string IconPath, bool FullScreen, bool Border, GraphicsManager mainGraphic)
		{
			this.Name = Name;
			this.Title = Title;
			this.IconPath = IconPath;
			this.FullScreen = FullScreen;
			this.Border = Border;
			this.MainGraphic = mainGraphic;
		}

		/// <summary>
		/// Create Options
		/// </summary>
		/// <param name="Name">The Name of the Application (for png?)</param>
		/// <param name="Title">The Title of the DisplayWindow</param>
		/// <param name="IconPath">The iconpath</param>
		/// <param name="FullScreen">whether the window is fullscreen</param>
		/// <param name="Border">whether the window have a windows - titlebar and border</param>
		/// <param name="size">The Size of the DisplayWindow</param>
		/// <param name="mainGraphic">Which graphics-engine to use</param>
		public DisplayOptions(string Name, string Title, string IconPath, bool FullScreen, bool Border,GraphicsManager mainGraphic,Size size)
		{
			this.Name = Name;
			this.Title = Title;
			this.IconPath = IconPath;
			this.FullScreen = FullScreen;
			this.Border = Border;
			this.Size = size;
			this.MainGraphic = mainGraphic;
		}

		/// <summary>
		/// Prevents a default instance of the <see cref="DisplayOptions"/> class from being created
		/// </summary>
		private DisplayOptions()
		{
			
		}

		/// <summary>
		/// Load the Settings from an Ininfile
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static DisplayOptions LoadFromIni(string file)
		{
			// Goes through the private constructor, so MainGraphic stays null until the engine
			// lookup below fills it or the GDI+ fallback takes over.
			DisplayOptions dp = new DisplayOptions();

			OptionsLoader ol = new OptionsLoader(file, false);

			// Only the first section of the file is read; its keys are filtered before lookup.
			OptionsSearchCollection osc = ol[0].Options.GetSearch().FilterKeys(true);
			dp.Name = osc.GetString("App.Name", "Unnamed");
			dp.Title = osc.GetString("App.Title", "Unnamed Application");
			dp.IconPath = osc.GetString("App.Icon", "");
			dp.FullScreen = osc.GetBool("View.FullScreen", false);
			dp.Border = osc.GetBool("View.ShowBorder", true);
			// Width and height default on their own, so a file that gives only View.Width=800
			// yields 800x480.
			dp.Size = new Size(osc.GetInt32("View.Width", 640), osc.GetInt32("View.Height", 480));
			dp.SizeAble = osc.GetBool("View.Sizeable", false);
			dp.ShowDebug = osc.GetBool("Render.ShowDebug", true);

			OptionsKey name = osc.FindName("Render.Engine");
			if (name != null)
			{
				// Render.AssemblyFile is optional; an empty string skips loading a file and
				// searches only loaded assemblies.
				Type t = GetTypeFromName(name.GetString(), osc.GetString("Render.AssemblyFile", ""));
				if (t != null)
				{
					try
					{
						// Passing true permits a non-public parameterless constructor. A type that
						// cannot be constructed, or is not a GraphicsManager, leaves MainGraphic
						// null instead of failing the load.
						dp.MainGraphic = Activator.CreateInstance(t, true) as GraphicsManager;
					}
					catch
					{
					}
				}
			}
			// Guarantees a usable engine whatever Render.Engine holds: missing, unknown, or failed
			// to construct.
			if (dp.MainGraphic == null)
				dp.MainGraphic = new GdiGraphicsManager();

			dp.OptionsFile = osc;
			return dp;
		}

		private static Type GetTypeFromName(string name, string assemblyFile)
		{
			// Case-insensitive lookup by name, which needs an assembly-qualified name for types
			// outside this assembly and mscorlib; the scans below compare FullName
			// case-sensitively.
			Type type = Type.GetType(name, false, true);
			if (type != null)
				return type;
			Assembly a;
			if (assemblyFile != "")
			{
				// Relative paths resolve against the current working directory, because
				// Assembly.LoadFile requires an absolute path.
				if (!System.IO.Path.IsPathRooted(assemblyFile)) assemblyFile = System.IO.Path.GetFullPath(assemblyFile);
				a = Assembly.LoadFile(assemblyFile);
				// GetTypes throws ReflectionTypeLoadException when any type in the assembly cannot
				// load, and that is not caught here.
				foreach (Type c in a.GetTypes())
				{
					if (c.FullName == name)
						return c;
				}
			}
			// Last resort: every assembly already loaded into the AppDomain, searched in load
			// order, with the first FullName match winning.
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type c in loaded.GetTypes())
				{
					if (c.FullName == name)
						return c;
				}
			}
			return null;
		}
	}
}
