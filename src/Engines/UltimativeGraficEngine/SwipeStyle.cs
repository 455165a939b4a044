/*
 * Draws a slider-like control and maps positions back to values. It draws a thin track line across
 * the middle of a rectangle and a thicker bar across it, either horizontally or vertically. The
 * value-based Draw turns a value in a Minimum–Maximum range into a pixel offset, and BackComp
 * turns a point back into a value. Both use the rectangle length minus two bar widths, so they
 * undo each other inside the range. The attribute links the class to SwipeStyleSetter, which
 * builds the pens and the orientation from an options group under a key prefix.
 */
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Integration.Options;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using Pen = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Pen;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;
 
namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    [NormalCellSetter(typeof(SwipeStyleSetter))]
    public class SwipeStyle
    {
        /// <summary>
        /// Fills an existing target rather than returning a new instance; the pens are cloned
        /// rather than shared with the target.
        /// </summary>
        public void Clone(SwipeStyle target)
        {
            target.Line = (Pen)this.Line.Clone();
            target.Bar = (Pen)this.Bar.Clone();
            target.Vertical = this.Vertical;
        }
        public Pen Line = MainGraphic.Manager.CreatePen(Color.Blue, 2);
        public Pen Bar = MainGraphic.Manager.CreatePen(Color.Green, 5);
        public bool Vertical = false;
 
        /// <summary>
        /// Offset is in pixels from the start of the usable track; the bar is drawn at Offset plus
        /// one bar width, and the track line is inset by one bar width at each end.
        /// </summary>
        internal void Draw(Graphics g, PointF Location, SizeF Size, float Offset)
        {
            if (this.Vertical)
            {
                g.DrawLine(this.Line, new PointF(Location.X + Size.Width / 2, Location.Y + this.Bar.Width), new PointF(Location.X + Size.Width / 2, Location.Y + Size.Height - this.Bar.Width));
                g.DrawLine(this.Bar, new PointF(Location.X, Location.Y + Offset + this.Bar.Width), new PointF(Location.X + Size.Width, Location.Y + Offset + this.Bar.Width));
            }
            else
            {
                g.DrawLine(this.Line, new PointF(Location.X + this.Bar.Width, Location.Y + Size.Height / 2), new PointF(Location.X + Size.Width - this.Bar.Width, Location.Y + Size.Height / 2));
                g.DrawLine(this.Bar, new PointF(Location.X + Offset + this.Bar.Width, Location.Y), new PointF(Location.X + Offset + this.Bar.Width, Location.Y + Size.Height));
            }
        }
        internal void Draw(Graphics g, PointF Location, SizeF Size, float Minimum, float Value, float Maximum)
        {
            float Comp = Maximum - Minimum;
            float V = Value - Minimum;
            // A value at Minimum stands at the first end, also when Minimum equals Maximum and
            // the division would give NaN; other values over a zero Comp clamp to an end.
            float Per = V == 0 ? 0 : V / Comp;
            if (Per < 0)
                Per = 0;
            if (Per > 1)
                Per = 1;
            // Example: width 100, bar width 5, range 0 to 10, value 5 gives Per 0.5 and Offset
            // (100 - 10) * 0.5 = 45, so the bar sits at X + 50, the middle.
            float Offset = ((this.Vertical ? Size.Height : Size.Width) - this.Bar.Width * 2) * Per;
            if (this.Vertical)
            {
                g.DrawLine(this.Line, new PointF(Location.X + Size.Width / 2, Location.Y + this.Bar.Width), new PointF(Location.X + Size.Width / 2, Location.Y + Size.Height - this.Bar.Width));
                g.DrawLine(this.Bar, new PointF(Location.X, Location.Y + Offset + this.Bar.Width), new PointF(Location.X + Size.Width, Location.Y + Offset + this.Bar.Width));
            }
            else
            {
                g.DrawLine(this.Line, new PointF(Location.X + this.Bar.Width, Location.Y + Size.Height / 2), new PointF(Location.X + Size.Width - this.Bar.Width, Location.Y + Size.Height / 2));
                g.DrawLine(this.Bar, new PointF(Location.X + Offset + this.Bar.Width, Location.Y), new PointF(Location.X + Offset + this.Bar.Width, Location.Y + Size.Height));
            }
        }
        /// <summary>
        /// p is taken relative to the rectangle's top-left corner, since no location is subtracted.
        /// Example: width 100, bar width 5, p.X 50 gives P 45 and Per 0.5, so range 0 to 10 returns
        /// 5.
        /// </summary>
        internal float BackComp(PointF p, SizeF Size, float Minimum, float Maximum)
        {
            float Comp = Maximum - Minimum;
            float P = this.Vertical ? p.Y - this.Bar.Width : p.X - this.Bar.Width;
            float Per = P / ((this.Vertical ? Size.Height : Size.Width) - this.Bar.Width * 2);
            float V = Per * Comp;
            // Clamping happens after scaling, so points before the track start give Minimum and
            // points past its end give Maximum.
            if (V < 0)
                V = 0;
            if (V > Comp)
                V = Comp;
            return V + Minimum;
        }
    }
    class SwipeStyleSetter : NormalCellSetter
    {
        /// <summary>
        /// data is cast with as, and the same object is changed and returned. Missing keys fall
        /// back to a blue pen of width 2, a green pen of width 5 and horizontal layout.
        /// </summary>
        public override object SetData(string prefix, OptionsSearchCollection group, object data)
        {
            SwipeStyle s = data as SwipeStyle;
            s.Line = MainGraphic.Manager.CreatePen(GetColor(group, prefix + "LineColor", prefix + "LinePin", Color.Blue), group.GetFloat(prefix + "LineWidth", 2));
            s.Bar = MainGraphic.Manager.CreatePen(GetColor(group, prefix + "BarColor", prefix + "BarPin", Color.Green), group.GetFloat(prefix + "BarWidth", 5));
            s.Vertical = group.GetBool(prefix + "Vertical", false);
            return s;
        }
 
        /// <summary>
        /// A pin key takes precedence over the plain key. The plain key's string is read as a color
        /// name through Color.FromName, and alternative is returned when neither key is found.
        /// </summary>
        private Color GetColor(OptionsSearchCollection group, string normal, string pin, Color alternative)
        {
            OptionsKey Color_Key = group.FindName(pin);
            if (Color_Key != null)
                return StaticRessources.Colors.GetEntry(NormalCellLoader.CreateSmartPin(Color_Key)).Data;
            else
            {
                Color_Key = group.FindName(normal);
                if (Color_Key != null)
                    return Color.FromName(Color_Key.GetString());
                else
                    return alternative;
            }
        }
    }
}
