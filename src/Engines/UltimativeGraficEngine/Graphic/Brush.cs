/*
 * Abstract fill brush shared by the backends. It is cloneable, marked AutoDispose, and checked
 * against the manager's backend when constructed.
 */
using System;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class Brush : GraphicElement, ICloneable
    {
        public Brush(GraphicsManager manager) : base(manager)
        {
            AutoDispose = true;
        }

        public abstract object Clone();
    }
}
