using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using System.Drawing;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Boxes
{
    /// <summary>
    /// A standalone content area sized by the view it is given, drawn at the local origin.
    /// </summary>
    public class BoxContent
    {
        /// <summary>
        /// Add a event to this event if you want to draw something on this <see cref="Cell"/> with us
        /// Make sure that the Cell conatins it's <see cref="VisualOptions"/> otherwise it will never
        /// be drawen
        /// </summary>
        public event DrawingHandle Draw; // Store the double multicast delegate

        /// <summary>
        /// Add a event to this event if you want to listen to Mouse Down Events
        /// with this Cell as Bounds
        /// !!! IMPORTENT !!! If the returned value is true ALL MOUSE UP EVENTS ARE BLOCKED
        /// </summary>
        public event MouseHandle MDown;

        /// <summary>
        /// Add a event to this event if you want to listen to Mouse Move Events
        /// with this Cell as Bounds
        /// !!! IMPORTENT !!! If the returned value is true ALL MOUSE UP EVENTS ARE BLOCKED
        /// </summary>
        public event MouseHandle MMove;

        /// <summary>
        /// Add a event to this event if you want to listen to Mouse Up Events
        /// with this Cell as Bounds
        /// !!! IMPORTENT !!! If the returned value is true ALL MOUSE UP EVENTS ARE BLOCKED
        /// </summary>
        public event MouseHandle MUp;

        private CellGround _Ground;

        private SubElementHolder _SubElements;

        /// <summary>
        /// Returns the Instance of the <see cref="CellGround"/>
        /// </summary>
        public CellGround Ground { get => _Ground; private set => _Ground = value; }

        /// <summary>
        /// Return a Collection of all Sub Elements that are mapped to this <see cref="Cell"/>
        /// </summary>
        public SubElementHolder SubElements { get => _SubElements; private set => _SubElements = value; }

        private SizeF _Size;

        /// <summary>
        /// Holds the Size of the <see cref="Box"/> in wich this <see cref="BoxContent"/>
        /// resides
        /// </summary>
        public SizeF Size { get => _Size; set => _Size = value; }

        internal BoxContent(SizeF View)
        {
            Ground = new CellGround();
            _SubElements = new SubElementHolder();

            Size = View;
        }

        internal void DoDraw(Graphics g)
        {
            // The background fills from the local origin to Size; the caller's transform must
            // already place it.
            Ground.Draw(g, new Point(), Size);

            // Restored after the user handlers so they may change the transform freely.
            var t = g.Transform.StoreTransform();
            SubElements.Draw(g, new RectangleF(new Point(), Size)); // Draw all sub Elements

            if (Draw != null)
                Draw(this, g);

            g.Transform.ReloadTransform(t);
        }

        internal bool DoMDown(Point p, MouseEvents me)
        {
            // Sub elements run first; the event handler only runs when none handled it.
            if (SubElements.MDown(new RectangleF(new Point(), Size), p, me))
                return true;

            // For a multicast handler, only the last subscriber's return value is used.
            if (MDown != null)
                return MDown(p, me);

            return false;
        }

        internal bool DoMUp(Point p, MouseEvents me)
        {
            if (SubElements.MUp(new RectangleF(new Point(), Size), p, me))
                return true;

            if (MUp != null)
                return MUp(p, me);

            return false;
        }

        internal bool DoMMove(Point p, MouseEvents me)
        {
            if (SubElements.MMove(new RectangleF(new Point(), Size), p, me))
                return true;

            if (MMove != null)
                return MMove(p, me);

            return false;
        }
    }
}
