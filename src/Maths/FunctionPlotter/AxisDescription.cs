/*
 * Holds the look of one plot axis and draws it. Every setter stores its value and then raises
 * OnChange; the numeric setters reject values of zero or below. Paint draws the axis line where
 * the owner maps it, pinning it to an edge when that position is off screen or too close to it. It
 * then draws an optional arrow and walks tick marks outward from the origin in both directions,
 * one Interval apart, labelling every SignOffset-th tick through a converter. The axis name is
 * drawn last.
 */
using System;
using System.Drawing;
using UseFullFunctions;
using UseFullFunctions.Maths;
using UseFullFunctions.Maths.Fraktal;

namespace UseFullFunctions.Maths.FunctionPlotter {
	public class AxisDescription {
		internal event Action OnChange;

		protected bool showArrow = true;
		protected bool inverted = false;

		protected int width = 1;
		protected Color color = Color.Black;

		protected double interval = 1;
		protected double zoom = 10;

		protected Font font = new Font(FontFamily.GenericSansSerif, 10f);
		protected int signOffset = 2;

		protected string name;
		public string Name {
			get {
				return name;
			}
			set {
				this.name = value;
				if(OnChange != null) OnChange();
			}
		}
		public bool ShowArrow {
			get {
				return showArrow;
			}
			set {
				this.showArrow = value;
				if(OnChange != null) OnChange();
			}
		}
		public bool Inverted {
			get {
				return inverted;
			}
			set {
				this.inverted = value;
				if(OnChange != null) OnChange();
			}
		}
		public int Width {
			get {
				return width;
			}
			set {
				if(value <= 0) throw new ArgumentOutOfRangeException("Width", "Width must be higher the 0 (Width>0)");
				this.width = value;
				if(OnChange != null) OnChange();
			}
		}
		public Color Color {
			get {
				return color;
			}
			set {
				this.color = value;
				if(OnChange != null) OnChange();
			}
		}
		public double Interval {
			get {
				return interval;
			}
			set {
				if(value <= 0) throw new ArgumentOutOfRangeException("Interval", "Interval must be higher the 0 (Interval>0)");
				this.interval = value;
				if(OnChange != null) OnChange();
			}
		}
		public double Zoom {
			get {
				return zoom;
			}
			set {
				if(value <= 0) throw new ArgumentOutOfRangeException("Zoom", "Zoom must be higher then 0 (Zoom>0)");
				this.zoom = value;
				if(OnChange != null) OnChange();
			}
		}
		public Font Font {
			get {
				return font;
			}
			set {
				if(value == null) throw new ArgumentNullException("Font");
				this.font = value;
				if(OnChange != null) OnChange();
			}
		}
		public int SignOffset {
			get {
				return signOffset;
			}
			set {
				if(value <= 0) throw new ArgumentOutOfRangeException("SignOffset", "SignOffset must be higher then 0 (SignOffset>0)");
				this.signOffset = value;
				if(OnChange != null) OnChange();
			}
		}

		/// <summary>
		/// Turns a pixel position into a value relative to the screen centre; length/2 is integer
		/// division. With length 400 and zoom 10, start 0 gives 20 and start 400 gives -20.
		/// </summary>
		internal double recomp(double start, int length) {
			return (length / 2 - start) / zoom;
		}

		internal void Paint(FunctionPlotter owner, Graphics g, Size Size, double offset, double offsetOther, bool horz, NumberToString converter) {
			#region Test
			// The default label scales by a power of ten, unless |v| lies from 0.01 to 1000, and
			// picks decimals from the gap between the magnitudes of v and the visible range. For
			// v=2.5 and range 20: ppow=1, pow=0, so 1 decimal gives "2.5". For v=50000 and range
			// 100000: pow=4, ppow=5, giving "5.0 E4".
			if(converter == null) converter = (v, h, a, e) => {
				double d = e - a;

				int ppow = (int)Math.Floor(Math.Log10(Math.Abs(d)));
				int pow = (int)Math.Floor(Math.Log10(Math.Abs(v)));

				if(0.01 <= Math.Abs(v) && Math.Abs(v) <= 1000) pow = 0;

				string value = Math.Sign(v) == -1 ? "-" : "";
				string form = "#,#0" + ((pow - ppow + 2 > 0) ? "." + new string('0', pow - ppow + 2) : "");
				value += Math.Abs(v / Math.Pow(10, pow)).ToString(form);

				if(pow != 0)
					value = value + " E" + pow;

				return value;
			};
			#endregion
			// gp maps value coordinates to pixels; ang and anh keep only the x or the y pixel.
			Func<double, double, PointF> gp = owner.GetPoint;
			Func<double, float> ang = (x) => gp(x, 0).X;
			Func<double, float> anh = (y) => gp(0, y).Y;

			var startHPoint = new PointF(horz ? 0 : gp(offset, 0).X, horz ? gp(0, offset).Y : 0);
			var endHPoint = new PointF(horz ? Size.Width : gp(offset, 0).X, horz ? gp(0, offset).Y : Size.Height);

			bool isFar = false;
			// A horizontal axis is pinned far enough above the bottom to leave one label line; a
			// vertical axis is pinned at Width*4 from the left. isFar also moves the labels to the
			// inner side of the line.
			if((horz ? startHPoint.Y : startHPoint.X) < (horz ? 0 : Width * 4) || (horz ? startHPoint.Y : startHPoint.X) >= (horz ? Size.Height - Font.GetHeight() - 3 : Size.Width)) {
				isFar = true;
				if(horz) {
					endHPoint.Y = startHPoint.Y = Size.Height - Font.GetHeight() - 3;
				} else {
					endHPoint.X = startHPoint.X = Width * 4;
				}
			}

			using(Pen p = new Pen(Color, Width))
				g.DrawLine(p, startHPoint, endHPoint);

			var arrowEnd = new Point(-10, -10);
			var arrowStart = new Point(-10, -10);
			// Pixel of the origin on this axis, used to place the arrow and the name; it follows
			// the pinned line.
			var f = Point.Round(gp(horz ? offsetOther : offset, horz ? offset : offsetOther));
			if(isFar) {
				if(horz) f.Y = (int)startHPoint.Y;
				else f.X = (int)startHPoint.X;
			}

			if(ShowArrow) {
				// The tip sits on the far edge, or at 0 when Inverted; the base is 10 px back and
				// 10 px wide.
				var end = new Point(horz ? (Inverted ? 0 : Size.Width) : f.X, horz ? f.Y : (Inverted ? 0 : Size.Height));
				var read = new Point(horz ? (Inverted ? 10 : Size.Width - 10) : f.X, horz ? f.Y : (Inverted ? 10 : Size.Height - 10));

				using(var pb = new SolidBrush(Color))
					g.FillPolygon(pb, new Point[] { end, new Point(horz ? read.X : read.X - 5, horz ? read.Y - 5 : read.Y), new Point(horz ? read.X : read.X + 5, horz ? read.Y + 5 : read.Y) });


				arrowEnd = end;
				arrowStart = read;
			}

			double p1 = 0;
			float p2 = horz ? ang(offsetOther) : anh(offsetOther);
			int count = 0;

			// The value range visible from the start edge to the end edge, passed to the converter
			// to size the decimals.
			var sv = recomp(Inverted ? (horz ? Size.Width : Size.Height) : 0, horz ? Size.Width : Size.Height) - offset;
			var ev = recomp(Inverted ? 0 : (horz ? Size.Width : Size.Height), horz ? Size.Width : Size.Height) - offset;

			// Steps away from the origin one Interval at a time until the tick's pixel leaves the
			// screen. The origin itself gets no tick because p1 moves before drawing.
			while(inverted ? p2 >= 0 : p2 <= (horz ? Size.Width : Size.Height)) {
				count++;
				p1 += (Inverted ? 1 : -1) * Interval;
				p2 = horz ? ang(offsetOther + p1) : anh(offsetOther + p1);

				// Ticks within 3 px of the arrow base are skipped, but count still advances, so
				// label spacing stays even.
				if(ShowArrow && (horz ? (Inverted ? p2 <= arrowStart.X + 3 : p2 >= arrowStart.X - 3) : (Inverted ? p2 <= arrowStart.Y + 3 : p2 >= arrowStart.Y - 3)))
					continue;

				using(var p = new Pen(Color, Width / 2f))
					g.DrawLine(p, horz ? p2 : startHPoint.X - 3 * width, horz ? startHPoint.Y - 3 * width : p2, horz ? p2 : startHPoint.X + 3 * width, horz ? startHPoint.Y + 3 * width : p2);

				// With signOffset 2, steps 2, 4, 6 and so on are labelled.
				if(count % signOffset == 0) {
					var sign = converter(Inverted ? p1 : -p1, horz, sv, ev);
					var size = g.MeasureString(sign, font);
					using(var b = new SolidBrush(Color))
						g.DrawString(sign, Font, b, horz ? p2 - size.Width / 2 : startHPoint.X + (isFar ? width * 4 : -width * 4 - size.Width), horz ? startHPoint.Y + width * 4 : p2 - size.Height / 2);

				}
			}

			// Restarts at the origin and walks the opposite direction with the same rules.
			p1 = count = 0;
			p2 = horz ? ang(offsetOther) : anh(offsetOther);
			while(inverted ? p2 <= (horz ? Size.Width : Size.Height) : p2 >= 0) {
				count++;
				p1 += (Inverted ? -1 : 1) * Interval;
				p2 = horz ? ang(offsetOther + p1) : anh(offsetOther + p1);

				if(ShowArrow && (horz ? (Inverted ? p2 <= arrowStart.X + 3 : p2 >= arrowStart.X - 3) : (Inverted ? p2 <= arrowStart.Y + 3 : p2 >= arrowStart.Y - 3)))
					continue;

				using(var p = new Pen(Color, Width / 2f))
					g.DrawLine(p, horz ? p2 : startHPoint.X - 3 * width, horz ? startHPoint.Y - 3 * width : p2, horz ? p2 : startHPoint.X + 3 * width, horz ? startHPoint.Y + 3 * width : p2);

				if(count % signOffset == 0) {
					var sign = converter(Inverted ? p1 : -p1, horz, sv, ev);
					var size = g.MeasureString(sign, font);
					using(var b = new SolidBrush(Color))
						g.DrawString(sign, Font, b, horz ? p2 - size.Width / 2 : startHPoint.X + (isFar ? width * 4 : -width * 4 - size.Width), horz ? startHPoint.Y + width * 4 : p2 - size.Height / 2);

				}
			}

			// The name goes near the arrow end: 5 px in from the edge and 7 px off the axis.
			if(!string.IsNullOrEmpty(name)) {
				var size = g.MeasureString(Name, Font);
				using(var b = new SolidBrush(Color))
					g.DrawString(Name, Font, b, horz ? (Inverted ? 5 : (Size.Width - size.Width - 5)) : f.X + 7, horz ? f.Y - size.Height - 7 : (Inverted ? 5 : (Size.Height - size.Height - 5)));
			}
		}
	}
}
