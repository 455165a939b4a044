/*
 * Abstract clip stack for one drawing surface. AppendClip narrows the visible area, RemoveClip
 * restores the previous area, and ClipDepth counts the narrowings still pending.
 */
namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class Clip : GraphicElement
    {
        public abstract void AppendClip(System.Drawing.RectangleF rect);
        public abstract void RemoveClip();
        public Clip(GraphicsManager manager)
            : base(manager)
        {
            AutoDispose = false;
        }

        public abstract int ClipDepth { get; }
    }
}
