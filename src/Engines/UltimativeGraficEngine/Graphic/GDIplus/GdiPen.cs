using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiPen : Pen
    {
        public System.Drawing.Pen pen;
        /// <summary>
        /// Kept on Dispose, so RefreshRessources can rebuild the native pen.
        /// </summary>
        private Color color;
        private float width;

        public GdiPen(GraphicsManager manager) : base(manager)
        {

        }

        public override float Width
        {
            get { RefreshRessources(); return pen.Width; }
        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            // Kept while the native pen still lives (Dispose may come twice).
            if (!IsDisposed)
            {
                color = pen.Color;
                width = pen.Width;
            }
            base.Dispose();
            // Each clone owns its own native pen, so disposing one leaves the others usable.
            pen.Dispose();
        }

        public override object Clone()
        {
            // A pen the dispose worker freed (like the never drawn templates) is rebuilt first.
            RefreshRessources();
            return new GdiPen(Manager)
            {
                pen = (System.Drawing.Pen)this.pen.Clone()
            };
        }

        public override bool RefreshRessources()
        {
            if (!base.RefreshRessources())
                return false;
            pen = new System.Drawing.Pen(color, width);
            return true;
        }
    }
}
