using System.Linq;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Boxes.Events;
using UseFullFunctions.Maths.Vector;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Boxes
{
    /// <summary>
    /// Holds the Titel of an <see cref="Box"/>
    /// </summary>
    public class BoxTitel
    {
        private string _Text;

        private FontStyle _Font;

        private PointF _Offset;

        /// <summary>
        /// The Text that should be shown in this <see cref="BoxTitel"/>
        /// </summary>
        public string Text { get => _Text; set => _Text = value; }

        /// <summary>
        /// The Font that should be used for drawing the <see cref="Text"/>
        /// </summary>
        public FontStyle Font { get => _Font; private set => _Font = value; }

        /// <summary>
        /// The Offset the <see cref="Text"/> has from the left border
        /// </summary>
        public PointF Offset { get => _Offset; set => _Offset = value; }

        internal BoxTitel()
        {
            // Default caption until the caller sets Text.
            Text = "Box";
            Font = new FontStyle(null, Color.Transparent);
            // The default title font is copied into this instance, so edits stay local to this
            // title.
            DefaultStyleProfile.BoxTitelFont.Clone(Font);
            // Text starts 2 units right and down from the header corner.
            Offset = new PointF(2, 2);
        }

        /// <summary>
        /// Draw's this <see cref="BoxTitel"/>
        /// </summary>
        /// <param name="g"></param>
        protected internal void Draw(Graphics g)
        {
            Font.Draw(g, Text, Offset);
        }
    }

    /// <summary>
    /// A header button drawn and hit-tested in its own local space from (0,0) to Size.
    /// </summary>
    public class BoxTitelButton
    {
        private string _Text;

        private CellGround _Ground;

        private BorderStyle _Border;

        private FontStyle _Font;

        private SizeF _Size;

        /// <summary>
        /// The Text that should be shown on this <see cref="BoxTitelButton"/>
        /// </summary>
        public string Text { get => _Text; set => _Text = value; }

        /// <summary>
        /// The <see cref="CellGround"/> that is used to draw the background of this
        /// <see cref="BoxTitelButton"/>
        /// </summary>
        public CellGround Ground { get => _Ground; private set => _Ground = value; }

        /// <summary>
        /// The <see cref="BorderStyle"/> that describes the border around this <see cref="BoxTitelButton"/>
        /// </summary>
        public BorderStyle Border { get => _Border; private set => _Border = value; }

        /// <summary>
        /// The <see cref="FontStyle"/> that is used for drawing the <see cref="Text"/>
        /// </summary>
        public FontStyle Font { get => _Font; set => _Font = value; }

        /// <summary>
        /// The sierze that has to be Used to draw this <see cref="BoxTitelButton"/>
        /// </summary>
        public SizeF Size { get => _Size; set => _Size = value; }

        /// <summary>
        /// Constructor that will set the size to 15,15 font-size to 12
        /// </summary>
        public BoxTitelButton()
        {
            Text = "";
            Ground = new CellGround();
            Border = new BorderStyle();
            // Size 15x15 is the base default; subclasses may change it.
            Font = FontStyle.GenericSansSerif(12, Color.Black);
            Size = new SizeF(15, 15);
        }

        /// <summary>
        /// Event that is called if the user clicks this <see cref="BoxTitelButton"/>
        /// </summary>
        public event BoxTitelButtonClicked Clicked;

        /// <summary>
        /// Internal MDown, just
        /// <para/>
        /// Checks if the mouse-point interscets the button area, 
        /// if so calls the MDown event and returns true otherwise false
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        protected internal virtual bool MDown(PointF p)
        {
            // The point must already be button-local; BoxHeader subtracts the button's position
            // first.
            if (!(p.Inner(new RectangleF(new PointF(0, 0), Size))))
                return false;

            // A click is reported as handled even with no subscribers.
            if (Clicked != null)
                Clicked(p);

            return true;
        }

        /// <summary>
        /// Draw's this <see cref="BoxTitelButton"/>
        /// </summary>
        /// <param name="g"></param>
        protected internal virtual void Draw(Graphics g)
        {
            Ground.Draw(g, new PointF(0, 0), Size);
            Border.Draw(g, new PointF(0, 0), Size);

            Font.Draw(g, Text, new PointF(0, 0), Size);
        }
    }
}
