using System.Collections.Generic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using System.Drawing;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Boxes.Events;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Boxes
{
    /// <summary>
    /// A cell with a header bar and a nested content cell drawn below the header.
    /// </summary>
    public class Box : Cell
    {
        private BoxHeader _Header;

        private Layer _MainLayer;

        private bool _AutoRepos;

        private Cell _Content;

        public Box(VisualOptions visualOptions, Layer layer, VisualOptions ContentOptions) : base(visualOptions)
        {
            MainLayer = layer;
            // Recentres on resize using the absolute size when known, e.g. display 800x600 and box
            // 200x100 gives location (300, 250).
            layer.DisplayResized += (ns) =>
            {
                if (!AutoRepos)
                    return;

                var Sz = absoluteOptions == null ? Options.Size : absoluteOptions.Size;

                Options = new VisualOptions(new PointF((ns.Width - Sz.Width) / 2,
                        (ns.Height - Sz.Height) / 2), Sz, Options.PortOffset, Options.PortSize);
            };

            // Content gets its own options; its absolute options are rebuilt from PortSize before
            // each draw and mouse event.
            Content = new Cell(ContentOptions);

            Header = new BoxHeader();

            AutoRepos = true;

            DefaultStyleProfile.BoxGround.Clone(Ground);
        }

        /// <summary>
        /// Return the Header of this Box
        /// </summary>
        public BoxHeader Header { get => _Header; private set => _Header = value; }

        /// <summary>
        /// Return the Titel of this Box
        /// </summary>
        public BoxTitel Titel { get => Header.Titel; }

        /// <summary>
        /// Returns all buttons in this header
        /// </summary>
        public List<BoxTitelButton> TitelButtons { get => Header.Buttons; }

        /// <summary>
        /// Returns the <see cref="Layer"/> this <see cref="Box"/> is on
        /// </summary>
        public Layer MainLayer { get => _MainLayer; private set => _MainLayer = value; }

        /// <summary>
        /// Determines whether or not the <see cref="Box"/> rapositions itself if the <see cref="MainLayer"/>
        /// changes it's display size
        /// </summary>
        public bool AutoRepos { get => _AutoRepos; set => _AutoRepos = value; }

        /// <summary>
        /// Return the Content <see cref="Cell"/>
        /// You cannot access the <see cref="Cell.Options"/> use <see cref="Options"/> for that
        /// </summary>
        public Cell Content { get => _Content; private set => _Content = value; }

        internal override void DoDraw(Graphics g)
        {
            // The base draw uses the box's absolute options, so the box must be made absolute
            // before its first draw.
            base.DoDraw(g); // Draws the Background of this Box and all Cell Subs
            if (!Visible)
                return;

            var t = g.Transform.StoreTransform();
            // The header and content are drawn in box-local coordinates from here on; the stored
            // transform is restored at the end.
            g.Transform.TranslateTransform(absoluteOptions.Location.X, absoluteOptions.Location.Y);

            // The header always spans the box width; only its height is kept.
            Header.Size = new SizeF(absoluteOptions.Size.Width, Header.Size.Height);
            Header.Draw(g);

            // Content is sized to the port minus the header height, e.g. port 200x150 with a 30
            // high header gives 200x120.
            Content.MakeAbsolute(Options.PortSize - new SizeF(0, Header.Size.Height));

            g.Clip.AppendClip(new RectangleF(new PointF(), absoluteOptions.Size)); // Make Sure that the Cell doesnt overdraw

            // Content origin sits just below the header.
            g.Transform.TranslateTransform(0, Header.Size.Height);

            Content.DoDraw(g);

            g.Transform.ReloadTransform(t);
            g.Clip.RemoveClip();
        }

        internal override bool DoMDown(Point p, MouseEvents e)
        {
            // Returns true even when the mouse is outside, so a box blocks the mouse for
            // everything behind it.
            if (!(MainGraphic.Active.ActiveCell == this || p.Inner(new RectangleF(absoluteOptions.Location, absoluteOptions.Size))))
                return true; // Header and Content events are not triggert if the mouse isnt over the Box

            Segment segment = MainGraphic.Active;
            segment.ActiveCell = this;

            // The point is made box-local; a header hit stops the event before the content sees
            // it.
            if (Header.MDown((PointF)p - new SizeF(absoluteOptions.Location)))
                return true;

            Content.MakeAbsolute(Options.PortSize - new SizeF(0, Header.Size.Height));

            // The point is shifted by the box location and header height; the header height is
            // truncated to int.
            Content.DoMDown(p - new SizeF(absoluteOptions.Location).ToSize() -
                new Size(0, (int)Header.Size.Height), e);

            segment.ActiveCell = this;
            return true; // Dont allow anyone else to access the Mouse
        }

        /// <summary>
        /// Makes this Box visible and sets it as main focus of the main <see cref="Segment"/>
        /// </summary>
        public void Show()
        {
            MainLayer.Visible = true;
            MainGraphic.Active.ActiveCell = this;
        }

        /// <summary>
        /// This will hide the <see cref="Box"/> by settign the Visible flag of its <see cref="MainLayer"/> to false
        /// and setting <see cref="Segment.ActiveCell"/> to null
        /// </summary>
        public void Hide()
        {
            MainLayer.Visible = false;
            MainGraphic.Active.ActiveCell = null;
        }

        internal override bool DoMMove(Point p, MouseEvents e)
        {
            // Before the first MakeAbsolute there are no bounds to test, so moves are passed on.
            if (absoluteOptions == null)
                return false;

            if (!p.Inner(new RectangleF(absoluteOptions.Location, absoluteOptions.Size)))
                return true;

            Content.MakeAbsolute(Options.PortSize - new SizeF(0, Header.Size.Height));
            Content.DoMMove(p - new SizeF(absoluteOptions.Location).ToSize() - 
                new Size(0, (int)Header.Size.Height), e);
            return true;
        }

        internal override bool DoMUp(Point p, MouseEvents e)
        {
            // A box shown by a press gets its release before it was first made absolute; it keeps
            // the release from the cells behind, as below.
            if (absoluteOptions == null)
                return true;

            if (!p.Inner(new RectangleF(absoluteOptions.Location, absoluteOptions.Size)))
                return true;

            Segment segment = MainGraphic.Active;
            segment.ActiveCell = this;

            Content.MakeAbsolute(Options.PortSize - new SizeF(0, Header.Size.Height));

            Content.DoMUp(p - new SizeF(absoluteOptions.Location).ToSize() -
                new Size(0, (int)Header.Size.Height), e);
            segment.ActiveCell = this;
            return true; // Dont allow anyone else to access the Mouse
        }
    }
}
