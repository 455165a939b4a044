using System.Collections.Generic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using System.Drawing;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// This Class Represents a Cell
    /// </summary>
    public class Cell
    {
        /// <summary>
        /// This flag can be used to map a <see cref="Cell"/> on a <see cref="Layer"/> that will
        /// blockt all mouse events -> no other cell on this layer (and cells on layers behind) can
        /// recive them
        /// </summary>
        [NormalCellPrefix("BlockMouse", false)]
        public bool BlockMouse = false;

        /// <summary>
        /// Flag, that will indicatet if this cell is visible
        /// </summary>
        [NormalCellPrefix("Visible", true)]
        public bool Visible = true;

        /// <summary>
        /// Subscribers are combined here; the Draw event add and remove only touch this field, so
        /// DoDraw sees every handler in one call.
        /// </summary>
        private DrawingHandle dh; // Store the double multicast delegate

        private MouseHandle md;
        private MouseHandle mm;
        private MouseHandle mu;

        /// <summary>
        /// Stays null until MakeAbsolute runs; DoDraw and the mouse handlers read it directly, so a
        /// cell must be made absolute before it is drawn or hit-tested.
        /// </summary>
        private VisualOptions AbsoluteOptions = null; // Hold the Absolute Options if
        // the options are relative
        // (used to Layout the cell if the parent an change
        // Size


        private SubElementHolder _SubElements;

        private SubElement _ActiveSubElement;

        private VisualOptions _Options;

        private CellGround _Ground;

        /// <summary>
        /// Add a event to this event if you want to draw something on this <see cref="Cell"/> with us
        /// Make sure that the Cell conatins it's <see cref="VisualOptions"/> otherwise it will never
        /// be drawen
        /// </summary>
        public event DrawingHandle Draw
        {
            add { dh += value; }
            remove { dh -= value; }
        }

        /// <summary>
        /// Add a event to this event if you want to listen to Mouse Down Events
        /// with this Cell as Bounds
        /// !!! IMPORTENT !!! If the returned value is true ALL MOUSE UP EVENTS ARE BLOCKED
        /// </summary>
        public event MouseHandle MDown
        {
            add { md += value; }
            remove { md -= value; }
        }

        /// <summary>
        /// Add a event to this event if you want to listen to Mouse Move Events
        /// with this Cell as Bounds
        /// !!! IMPORTENT !!! If the returned value is true ALL MOUSE UP EVENTS ARE BLOCKED
        /// </summary>
        public event MouseHandle MMove
        {
            add { mm += value; }
            remove { mm -= value; }
        }

        /// <summary>
        /// Add a event to this event if you want to listen to Mouse Up Events
        /// with this Cell as Bounds
        /// !!! IMPORTENT !!! If the returned value is true ALL MOUSE UP EVENTS ARE BLOCKED
        /// </summary>
        public event MouseHandle MUp
        {
            add { mu += value; }
            remove { mu -= value; }
        }

        /// <summary>
        /// Return a Collection of all Sub Elements that are mapped to this <see cref="Cell"/>
        /// </summary>
        public SubElementHolder SubElements { get => _SubElements; private set => _SubElements = value; }

        /// <summary>
        /// Return the Sub Element that is currently under the mouse
        /// </summary>
        public SubElement ActiveSubElement { get => _ActiveSubElement; set => _ActiveSubElement = value; }

        /// <summary>
        /// Make this <see cref="Cell"/> Absolute in the Coordinat System of the provided Parent Size
        /// </summary>
        /// <param name="ParentSize"></param>
        internal void MakeAbsolute(SizeF ParentSize)
        {
            // Recomputed on every call, so a resized parent only takes effect after MakeAbsolute
            // is called again with the new size.
            AbsoluteOptions = Options.MakeNonRelative(ParentSize);
        }

        /// <summary>
        /// Constructer for a Empty <see cref="Cell"/>
        /// </summary>
        /// <param name="Options"></param>
        public Cell(VisualOptions Options)
        {
            // Options must be set before anything reads them; Box reads Options during
            // construction through its resize handler.
            this.Options = Options;

            Ground = new CellGround();
            _SubElements = new SubElementHolder();

            // The default style is copied into the new Ground, so later edits to this cell's
            // ground do not change the shared profile.
            DefaultStyleProfile.CellGround.Clone(Ground);
        }

        /// <summary>
        /// Constructer for a Conter <see cref="Cell"/>
        /// </summary>
        /// <param name="Options"></param>
        /// <param name="Elements"></param>
        public Cell(VisualOptions Options, params SubElement[] Elements)
        {
            this.Options = Options;

            Ground = new CellGround();
            _SubElements = new SubElementHolder();
            // A null Elements array is not guarded here; calling with no elements gives an empty
            // array.
            SubElements.AddRange(Elements);

            DefaultStyleProfile.CellGround.Clone(Ground);
        }

        internal virtual void DoDraw(Graphics g)
        {
            // Hidden cells neither draw nor take mouse input, so their sub elements and handlers
            // are skipped too.
            if (!Visible)
                return;

            var AbOptions = AbsoluteOptions;

            // Order sets the layering: background first, then sub elements, then user drawing on
            // top.
            Ground.Draw(g, AbOptions);

            _SubElements.Draw(g, AbOptions);

            if (dh != null)
                dh(this, g);
        }

        internal virtual bool DoMDown(Point p, MouseEvents e)
        {
            if (!Visible)
                return false;

            var AbOptions = AbsoluteOptions; // Dont access the Property every time

            // The active cell still gets the event when the mouse is outside, so it can react to a
            // click elsewhere.
            if (!(p.Inner(new RectangleF(AbOptions.Location, AbOptions.Size))
                || MainGraphic.Active.ActiveCell == this)) // On Mouse Move this Cell needs to get Mouse Down
                // Events so that it can lose focus
                return false; // Mouse is not over Cell

            // Any accepted press makes this the active cell, even when nothing ends up handling
            // it.
            MainGraphic.Active.ActiveCell = this;

            // Sub elements get the event first; when one handles it, the cell's own MDown handlers
            // never run.
            if (_SubElements.MDown(AbOptions, p, e))
                return true; // Lets the SubElements handle their events

            bool Handled = false;

            // Every handler is invoked even after one returns true; the results are ORed, so any
            // true marks the event handled.
            if (md != null)
                foreach (MouseHandle mh in md.GetInvocationList())
                    Handled |= (bool)mh.DynamicInvoke((Vector2)p, e); // Handle the event, blocking other
                                                                      // events if needed

            return BlockMouse ? true : Handled; // if BlockMouse is true ignore the Handled Status
        }

        /// <summary>
        /// Unlike down and up, move does no bounds check and does not change the active cell, so
        /// every visible cell sees moves.
        /// </summary>
        internal virtual bool DoMMove(Point p, MouseEvents e)
        {
            if (!Visible)
                return false;

            var AbOptions = AbsoluteOptions;

            if (_SubElements.MMove(AbOptions, p, e))
                return true; // Lets the SubElements handle their events


            bool Handled = false;

            if (mm != null)
                foreach (MouseHandle mh in mm.GetInvocationList())
                    Handled |= (bool)mh.DynamicInvoke((Vector2)p, e);

            // BlockMouse makes this cell swallow the event whether or not a handler handled it.
            return BlockMouse ? true : Handled; // if BlockMouse is true ignore the Handled Status
        }

        internal virtual bool DoMUp(Point p, MouseEvents e)
        {
            if (!Visible)
                return false;

            var AbOptions = AbsoluteOptions;

            if (!(p.Inner(new RectangleF(AbOptions.Location, AbOptions.Size))
                || MainGraphic.Active.ActiveCell == this)) // On Mouse Move this Cell needs to get Mouse Down
                // Events so that it can lose focus
                return false; // Mouse is not over Cell

            MainGraphic.Active.ActiveCell = this;

            if (_SubElements.MUp(AbOptions, p, e))
                return true; // Lets the SubElements handle their events


            bool Handled = false;

            if (mu != null)
                foreach (MouseHandle mh in mu.GetInvocationList())
                    Handled |= (bool)mh.DynamicInvoke((Vector2)p, e);

            return BlockMouse ? true : Handled; // if BlockMouse is true ignore the Handled Status
        }

        /// <summary>
        /// Gets or Sets the <see cref="VisualOptions"/> that specifies how this <see cref="Cell"/> is
        /// drawen
        /// </summary>
        public virtual VisualOptions Options { get => _Options; protected set => _Options = value; }

        /// <summary>
        /// Access the Absolute <see cref="VisualOptions"/>
        /// </summary>
        protected VisualOptions absoluteOptions { get => AbsoluteOptions; }

        /// <summary>
        /// Returns the Instance of the <see cref="CellGround"/>
        /// </summary>
        [NormalCellPrefix("Ground", null)]
        public CellGround Ground { get => _Ground; private set => _Ground = value; }
    }
}
