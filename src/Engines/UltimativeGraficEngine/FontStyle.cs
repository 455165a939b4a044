using System.Drawing;
using System.Text;
using System.Windows.Forms;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Integration.Options;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
	/// <summary>
	/// Style of UI-Text
	/// </summary>
	[NormalCellSetter(typeof(FontStyleSetter))]
	public class FontStyle
	{
		/// <summary>
		/// The font
		/// </summary>
		public Graphic.Font Font { get; set; }
		/// <summary>
		/// The Color
		/// </summary>
		public Color Color { get; set; }
		/// <summary>
		/// The Color through a ColorPin
		/// </summary>
		public SmartPin ColorPin { get; set; }

		/// <summary>
		/// Change the Fontsize
		/// </summary>
		/// <param name="Size">the new Size</param>
		public void SetSize(float Size)
		{
			// Changes the shared Font in place, so every style holding the same Font also changes
			// size.
			this.Font.SetSize(Size);
			this.LastText = null;
		}

		/// <summary>
		/// LastSize and LastText cache the last measurement, so drawing the same string again skips
		/// MeasureString.
		/// </summary>
		private SizeF LastSize;

		private Color LastColor;
		private Graphic.Brush LastBrush;
		private string LastText = null;
		private Graphic.Font LastFont;

		/// <summary>
		/// Create an FontStyle
		/// </summary>
		/// <param name="Font">The font</param>
		/// <param name="Color">The Color</param>
		public FontStyle(Graphic.Font Font, Color Color)
		{
			this.Font = Font;
			this.Color = Color;
		}

		/// <summary>
		/// Prepare an default FontStyle for Monospace-Fonts
		/// </summary>
		/// <param name="Size">The default-Emissionsize</param>
		/// <param name="Color">the default color</param>
		/// <returns></returns>
		public static FontStyle GenericMonospace(float Size, Color Color)
		{
			return new FontStyle(MainGraphic.Manager.CreateFont(Graphic.Font.FontGenerics.Monospace, Size), Color);
		}
		/// <summary>
		/// Prepare an default FontStyle for SansSerif-Fonts
		/// </summary>
		/// <param name="Size">The default-Emissionsize</param>
		/// <param name="Color">the default color</param>
		/// <returns></returns>
		public static FontStyle GenericSansSerif(float Size, Color Color)
		{
			return new FontStyle(MainGraphic.Manager.CreateFont(Graphic.Font.FontGenerics.SansSerif, Size), Color);
		}
		/// <summary>
		/// Prepare an default FontStyle for Serif-Fonts
		/// </summary>
		/// <param name="Size">The default-Emissionsize</param>
		/// <param name="Color">the default color</param>
		/// <returns></returns>
		public static FontStyle GenericSerif(float Size, Color Color)
		{
			return new FontStyle(MainGraphic.Manager.CreateFont(Graphic.Font.FontGenerics.Serif, Size), Color);
		}

		/// <summary>
		/// The Horizontal alligment of the text
		/// </summary>
		public HorizontalAlligment HorizontalAlligment { get; set; }
		/// <summary>
		/// the vertical alligment of the text
		/// </summary>
		public VerticalAlligment VerticalAlligment { get; set; }

		/// <summary>
		/// Set both alligments
		/// </summary>
		/// <param name="ha">the new Horizontal alligment</param>
		/// <param name="va">the new Vertical alligment</param>
		public void SetAlligment(HorizontalAlligment ha, VerticalAlligment va)
		{
			this.HorizontalAlligment = ha;
			this.VerticalAlligment = va;
		}

		/// <summary>
		/// Draw an Text
		/// </summary>
		/// <param name="g">the draw-command</param>
		/// <param name="Text">the text to draw</param>
		/// <param name="loc">the location of the text</param>
		internal void Draw(Graphic.Graphics g, string Text, PointF loc)
		{
			this.Draw(g, Text, loc, new SizeF());
		}
		/// <summary>
		/// Draw an Text
		/// </summary>
		/// <param name="g">the draw-command</param>
		/// <param name="Text">the text to draw</param>
		/// <param name="loc">the location of the text</param>
		/// <param name="size">the size - for automatic alligment</param>
		public void Draw(Graphic.Graphics g, string Text, PointF loc, SizeF size)
		{
			// The cache is keyed on the text and the Font; SetSize clears it.
			SizeF ss = Text == this.LastText && this.Font == this.LastFont ? this.LastSize : g.MeasureString(Text, this.Font);
			this.LastSize = ss;
			this.LastText = Text;
			this.LastFont = this.Font;
			// Left and Top are the enum defaults and keep loc unchanged; a zero size from the
			// three-argument overload makes Middle and Bottom shift the text up or left by its own
			// extent.
			PointF drawLocation = loc;

			switch (this.HorizontalAlligment)
			{
				// Example: width 100, text 40 wide gives an offset of 30.
				case HorizontalAlligment.Middle: drawLocation.X = loc.X + (size.Width - ss.Width) / 2; break;
				case HorizontalAlligment.Right: drawLocation.X = loc.X + size.Width - ss.Width; break;
			}
			switch (this.VerticalAlligment)
			{
				case VerticalAlligment.Middle: drawLocation.Y = loc.Y + (size.Height - ss.Height) / 2; break;
				case VerticalAlligment.Bottom: drawLocation.Y = loc.Y + size.Height - ss.Height; break;
			}

			// A ColorPin takes precedence over Color whenever it is set.
			Color color = this.ColorPin == null ? this.Color : StaticRessources.Colors.GetEntry(this.ColorPin).Data;
			// The brush is rebuilt only when the color changes, and the previous brush is disposed
			// first so each style holds at most one.
			if (LastBrush == null || color != LastColor)
			{
				if (this.LastBrush != null)
					LastBrush.Dispose();
				this.LastBrush = MainGraphic.Manager.CreateBrush(this.LastColor = color);
			}
			g.DrawString(Text, Font, LastBrush, drawLocation);
		}

		/// <summary>
		/// Copy Properties to another Style
		/// </summary>
		/// <param name="target">the Style were the Properies will be copyed</param>
		public void Clone(FontStyle target)
		{
			// Font is cloned, so later SetSize on the target leaves this style's font alone;
			// ColorPin is not copied.
			target.Font = this.Font.Clone() as Graphic.Font;
			target.Color = this.Color;
			target.SetAlligment(this.HorizontalAlligment, this.VerticalAlligment);
		}
	}

	class FontStyleSetter : Loading.NormalCellSetter
	{
		public override object SetData(string prefix, OptionsSearchCollection group, object data)
		{
			FontStyle fs = data as FontStyle;
			OptionsKey ok = group.FindName(prefix + "Color");
			if (ok != null)
				fs.Color = Loading.NormalCellLoader.LoadColor(ok.GetString());
			ok = group.FindName(prefix + "ColorPin");
			if (ok != null)
				fs.ColorPin = Loading.NormalCellLoader.CreateSmartPin(ok);

			ok = group.FindName(prefix + "Size");
			if (ok != null)
				fs.SetSize(ok.GetFloat());
			ok = group.FindName(prefix + "Horz");
			if (ok != null)
				fs.HorizontalAlligment = ok.GetEnum<HorizontalAlligment>();
			ok = group.FindName(prefix + "Vert");
			if (ok != null)
				fs.VerticalAlligment = ok.GetEnum<VerticalAlligment>();

			return fs;
		}
	}
}
