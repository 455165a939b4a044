using System.Drawing;
using System.Collections.Generic;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Boxes
{
    /// <summary>
    /// The <see cref="BoxHeader"/> is the Header (Title-Bar) of a <see cref="Box"/>
    /// </summary>
    public class BoxHeader
    {
        private BoxTitel _Titel;

        private List<BoxTitelButton> _Buttons;

        private CellGround _Background;

        private SizeF _Size;

        private PointF _OffsetBetweenButtons;


        /// <summary>
        /// The <see cref="BoxTitel"/> that holds all attributs to draw the Title in this 
        /// <see cref="BoxHeader"/>
        /// </summary>
        public BoxTitel Titel { get => _Titel; private set => _Titel = value; }

        /// <summary>
        /// All <see cref="BoxTitelButton"/>s that should be shown on the <see cref="BoxHeader"/>
        /// </summary>
        public List<BoxTitelButton> Buttons { get => _Buttons; private set => _Buttons = value; }

        /// <summary>
        /// The <see cref="CellGround"/> that is beeing used to draw the background of this 
        /// <see cref="BoxHeader"/>
        /// </summary>
        public CellGround Background { get => _Background; private set => _Background = value; }

        /// <summary>
        /// Holds the Size of the <see cref="Box"/> in wich this <see cref="BoxHeader"/>
        /// resides
        /// </summary>
        public SizeF Size { get => _Size; set => _Size = value; }

        /// <summary>
        /// Edit this properti to create a little space between the Header-Buttons
        /// </summary>
        public PointF OffsetBetweenButtons { get => _OffsetBetweenButtons; private set => _OffsetBetweenButtons = value; }

        internal BoxHeader()
        {
            Titel = new BoxTitel();
            Buttons = new List<BoxTitelButton>();
            Background = new CellGround();
            // The width is overwritten from the box width before each draw; the height 30 stays as
            // the header height.
            Size = new SizeF(100, 30);
            OffsetBetweenButtons = new PointF(5, 0);
            // The title bar background starts as a copy of the default profile.
            DefaultStyleProfile.BoxTitelGround.Clone(Background);
        }

        protected internal void Draw(Graphics g)
        {
            // The outer clip keeps everything inside the header; it is removed by the last
            // RemoveClip.
            g.Clip.AppendClip(new RectangleF(new PointF(), Size));
            Background.Draw(g, new PointF(0, 0), Size);

            // Buttons are laid out right to left; with width 200, gap 5 and one 30 wide button,
            // that button starts at x 165.
            float x = Size.Width - OffsetBetweenButtons.X;
            for (int iterAt = 0; iterAt < Buttons.Count; iterAt++)
            {
                x -= Buttons[iterAt].Size.Width;

                var t = g.Transform.StoreTransform();
                g.Transform.TranslateTransform(x, OffsetBetweenButtons.Y);
                // Each button is clipped to its own size so its text cannot spill over its
                // neighbours.
                g.Clip.AppendClip(new RectangleF(new PointF(), Buttons[iterAt].Size));
                Buttons[iterAt].Draw(g);
                g.Clip.RemoveClip();
                g.Transform.ReloadTransform(t);

                x -= OffsetBetweenButtons.X;
            }

            // After the loop, x is where the leftmost button's gap begins, so the title is clipped
            // off before the buttons.
            g.Clip.AppendClip(new RectangleF(new PointF(), new SizeF(x, Size.Height)));
            Titel.Draw(g);
            g.Clip.RemoveClip();

            g.Clip.RemoveClip();
        }


        /// <summary>
        /// The layout walk must match Draw exactly, or hits land on the wrong button.
        /// </summary>
        protected internal bool MDown(PointF p)
        {
            if (!(p.Inner(new RectangleF(new PointF(), Size))))
                return false;

            float x = Size.Width - OffsetBetweenButtons.X;
            for (int iterAt = 0; iterAt < Buttons.Count; iterAt++)
            {
                x -= Buttons[iterAt].Size.Width;

                if(p.Inner(new RectangleF(new PointF(x, OffsetBetweenButtons.Y), Buttons[iterAt].Size)))
                {
                    // The point is made button-local before the button tests it against its own
                    // size.
                    Buttons[iterAt].MDown(p - new SizeF(x, OffsetBetweenButtons.Y));
                    return true;
                }

                x -= OffsetBetweenButtons.X;
            }

            // A press anywhere in the header counts as handled even when no button was hit, so the
            // content never receives it.
            return true;
        }


    }
}
