using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiBrush : Brush
    {
        public System.Drawing.Brush brush;
        /// <summary>
        /// Kept on Dispose, so RefreshRessources can rebuild the native brush: the color of a
        /// solid brush, the image of a texture brush.
        /// </summary>
        private Color color;
        private System.Drawing.Image texture;

        public GdiBrush(GraphicsManager manager) : base(manager)
        {

        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            // Kept while the native brush still lives (Dispose may come twice).
            if (!IsDisposed)
            {
                if (brush is TextureBrush)
                    texture = ((TextureBrush)brush).Image;
                else if (brush is SolidBrush)
                    color = ((SolidBrush)brush).Color;
            }
            base.Dispose();
            // The native brush is disposed after unregistering. Clones own their own native copy.
            brush.Dispose();
        }

        public override object Clone()
        {
            // A brush the dispose worker freed is rebuilt first.
            RefreshRessources();
            return new GdiBrush(Manager)
            {
                brush = (System.Drawing.Brush)this.brush.Clone()
            };
        }

        public override bool RefreshRessources()
        {
            if (!base.RefreshRessources())
                return false;
            brush = texture == null ? (System.Drawing.Brush)new SolidBrush(color) : new TextureBrush(texture);
            return true;
        }
    }
}
