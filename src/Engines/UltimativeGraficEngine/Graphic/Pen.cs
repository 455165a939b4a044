/*
 * Abstract stroke pen with a width. It is cloneable, marked AutoDispose, and checked against the
 * manager's backend when constructed.
 */
using System;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class Pen : GraphicElement, ICloneable
    {
        public abstract float Width { get; }

        public Pen(GraphicsManager manager) : base(manager)
        {
            AutoDispose = true;
        }

        public abstract object Clone();
    }
}
