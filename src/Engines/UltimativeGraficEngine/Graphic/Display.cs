/*
 * Abstract window that a backend renders into. GetGraphics gives a drawing surface over its back
 * buffer, Render presents that buffer, and RunApplication runs the window's message loop. A
 * backend raises DisplayClosed through DoDisplayClosed when its window closes.
 */
using System;
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class Display : GraphicElement
    {
        public Display(GraphicsManager manager, DisplayOptions options) : base(manager)
        {
            Options = options;
            AutoDispose = false;
        }

        public DisplayOptions Options { get; private set; }

        public abstract Vector2 Size { get; set; }
        public abstract Graphics GetGraphics();
        public abstract void Render();

        public event Action DisplayClosed;
        /// <summary>
        /// With no subscribers the call does nothing.
        /// </summary>
        public void DoDisplayClosed() { if(DisplayClosed != null) DisplayClosed(); }

        public abstract void RunApplication();
        public abstract void UpdateBuffer();
    }
}
