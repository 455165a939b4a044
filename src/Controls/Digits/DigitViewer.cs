/*
 * Draws one character as a sixteen-segment figure. Setting Text passes its first character through
 * the DigitConverter to get a Digit flag set. The Digit setter stores those flags and invalidates
 * the control, and OnPaint draws every segment from them. Segments whose flag is clear are drawn
 * thin in InactiveColor, and segments whose flag is set are drawn thick in ForeColor. All geometry
 * is recomputed from the current Width and Height on each paint, so the figure scales with the
 * control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace UseFullFunctions.Controls.Digits
{
    public partial class DigitViewer : Control
    {
        /// <summary>
        /// Segment flags to light; each Digit flag tested in OnPaint maps to exactly one line, and
        /// the field holds the default enum value until Text or Digit is assigned.
        /// </summary>
        private Digit digit;
        /// <summary>
        /// Turns a character into its Digit flags; only the Text setter uses it, and only for the
        /// first character of the text.
        /// </summary>
        private DigitConverter converter = new StandartConverter();
        /// <summary>
        /// Colour of the 1-pixel pen used for segments whose flag is clear.
        /// </summary>
        Color inactiveColor = Color.Gray;

        public DigitViewer()
        {
            InitializeComponent();
            // This assignment goes through the Text override below; the empty string takes its
            // else branch, so Digit becomes None without calling the converter.
            this.Text = "";
            // The default 20 by 40 size gives OnPaint a drawing box of 12 by 24 pixels.
            this.Size = new System.Drawing.Size(20, 40);
            // Every Digit change repaints the whole control, so double buffering keeps the redraw
            // from flickering.
            this.DoubleBuffered = true;
            // A new size rescales every segment, so the whole control is repainted.
            this.ResizeRedraw = true;
        }

        public Digit Digit
        {
            get { return digit; }
            set
            {
                digit = value;
                // Invalidate queues a repaint so OnPaint picks up the new flags; assigning the
                // same value again still repaints.
                Invalidate();
            }
        }
        [DefaultValue(typeof(StandartConverter))]
        public DigitConverter Converter
        {
            get { return converter; }
            set
            {
                // The Text setter calls converter.Convert without checking for null, so a null
                // converter is refused here rather than failing on a later text change.
                if (value == null)
                    throw new ArgumentNullException();
                converter = value;
            }
        }
        public Color InactiveColor
        {
            get { return inactiveColor; }
            set
            {
                inactiveColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Draws all sixteen segments in two passes over the same geometry: first the unlit ones,
        /// then the lit ones, each segment in exactly one of the passes depending on its flag.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            using (Pen activePen = new Pen(this.ForeColor, 3), inactivePen = new Pen(InactiveColor, 1))
            {
                // The figure fills the middle three fifths of the control with a one-fifth margin
                // on each side, and integer division rounds down; at the default 20 by 40 this
                // gives left 4, top 8, width 12 and height 24, so right is 16 and bottom 32.
                Rectangle rectangle = new Rectangle(Width / 5, Height / 5, Width * 3 / 5, Height * 3 / 5);
                // Half sizes locate the centre cross: 6 and 12 at the default size, placing the
                // shared middle point at (10, 20), where the middle bars, the inner vertical
                // halves and all four diagonals meet.
                Size lineHalfLen = new Size(rectangle.Width / 2, rectangle.Height / 2);

                Graphics g = pe.Graphics;

                // Unlit pass with the 1-pixel pen; each segment is half of an outer edge, half of
                // the centre cross, or a diagonal between a corner and the centre.
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.TopHorzLeft)) g.DrawLine(inactivePen, rectangle.Left, rectangle.Top, rectangle.Left + lineHalfLen.Width, rectangle.Top);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.TopHorzRight)) g.DrawLine(inactivePen, rectangle.Left + lineHalfLen.Width, rectangle.Top, rectangle.Right, rectangle.Top);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.LeftVertTop)) g.DrawLine(inactivePen, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Top + lineHalfLen.Height);
                // Diagonals: SlashTopLeft runs from the top-left corner to the centre,
                // SlashTopRight from the centre to the top-right corner, and the two bottom
                // slashes mirror these towards the bottom corners.
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashTopLeft)) g.DrawLine(inactivePen, rectangle.Left, rectangle.Top, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleVertTop)) g.DrawLine(inactivePen, rectangle.Left + lineHalfLen.Width, rectangle.Top, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashTopRight)) g.DrawLine(inactivePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Top);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.RightVertTop)) g.DrawLine(inactivePen, rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Top + lineHalfLen.Height);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleHorzLeft)) g.DrawLine(inactivePen, rectangle.Left, rectangle.Top + lineHalfLen.Height, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleHorzRight)) g.DrawLine(inactivePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Top + lineHalfLen.Height);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.LeftVertBot)) g.DrawLine(inactivePen, rectangle.Left, rectangle.Top + lineHalfLen.Height, rectangle.Left, rectangle.Bottom);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashBotLeft)) g.DrawLine(inactivePen, rectangle.Left, rectangle.Bottom, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleVertBot)) g.DrawLine(inactivePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Left + lineHalfLen.Width, rectangle.Bottom);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashBotRight)) g.DrawLine(inactivePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Bottom);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.RightVertBot)) g.DrawLine(inactivePen, rectangle.Right, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Bottom);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.BotHorzLeft)) g.DrawLine(inactivePen, rectangle.Left, rectangle.Bottom, rectangle.Left + lineHalfLen.Width, rectangle.Bottom);
                if (!this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.BotHorzRight)) g.DrawLine(inactivePen, rectangle.Left + lineHalfLen.Width, rectangle.Bottom, rectangle.Right, rectangle.Bottom);

                // Lit segments are drawn last so their 3-pixel strokes lie over the thin lines of
                // unlit neighbours where segments share endpoints.
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.TopHorzLeft)) g.DrawLine(activePen, rectangle.Left, rectangle.Top, rectangle.Left + lineHalfLen.Width, rectangle.Top);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.TopHorzRight)) g.DrawLine(activePen, rectangle.Left + lineHalfLen.Width, rectangle.Top, rectangle.Right, rectangle.Top);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.LeftVertTop)) g.DrawLine(activePen, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Top + lineHalfLen.Height);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashTopLeft)) g.DrawLine(activePen, rectangle.Left, rectangle.Top, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleVertTop)) g.DrawLine(activePen, rectangle.Left + lineHalfLen.Width, rectangle.Top, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashTopRight)) g.DrawLine(activePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Top);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.RightVertTop)) g.DrawLine(activePen, rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Top + lineHalfLen.Height);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleHorzLeft)) g.DrawLine(activePen, rectangle.Left, rectangle.Top + lineHalfLen.Height, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleHorzRight)) g.DrawLine(activePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Top + lineHalfLen.Height);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.LeftVertBot)) g.DrawLine(activePen, rectangle.Left, rectangle.Top + lineHalfLen.Height, rectangle.Left, rectangle.Bottom);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashBotLeft)) g.DrawLine(activePen, rectangle.Left, rectangle.Bottom, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.MiddleVertBot)) g.DrawLine(activePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Left + lineHalfLen.Width, rectangle.Bottom);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.SlashBotRight)) g.DrawLine(activePen, rectangle.Left + lineHalfLen.Width, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Bottom);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.RightVertBot)) g.DrawLine(activePen, rectangle.Right, rectangle.Top + lineHalfLen.Height, rectangle.Right, rectangle.Bottom);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.BotHorzLeft)) g.DrawLine(activePen, rectangle.Left, rectangle.Bottom, rectangle.Left + lineHalfLen.Width, rectangle.Bottom);
                if (this.digit.HasFlag(UseFullFunctions.Controls.Digits.Digit.BotHorzRight)) g.DrawLine(activePen, rectangle.Left + lineHalfLen.Width, rectangle.Bottom, rectangle.Right, rectangle.Bottom);
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // The base text is stored first so the length check and the conversion below read
                // the new value.
                base.Text = value;
                // Empty text clears all segments to None; otherwise the converter decides the
                // flags.
                if(Text.Length> 0)
                {
                    // Only the first character is converted: for "AB" the viewer shows the flags
                    // for 'A', while the full text stays in Text but is not drawn.
                    this.Digit = converter.Convert(Text[0]);
                }else
                    this.Digit = UseFullFunctions.Controls.Digits.Digit.None;

            }
        }
    }
}
