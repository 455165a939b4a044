/*
 * Abstract font with a read-only height and name, resized through SetSize. FontGenerics names the
 * three generic families that a manager can build a font from.
 */
using System;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class Font : GraphicElement, ICloneable
    {
        public enum FontGenerics
        {
            Monospace,
            SansSerif,
            Serif
        }

        public abstract float Height { get; }
        public abstract string Name { get; }
        
        public Font(GraphicsManager manager) : base(manager)
        {
            AutoDispose = true;
        }

        public abstract void SetSize(float newSize);

        public abstract object Clone();
    }
}
