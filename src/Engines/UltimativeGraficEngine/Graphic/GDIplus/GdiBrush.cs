using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiBrush : Brush
    {
        public System.Drawing.Brush brush;

        public GdiBrush(GraphicsManager manager) : base(manager)
        {

        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            base.Dispose();
            // The native brush is disposed after unregistering. Clones own their own native copy.
            brush.Dispose();
        }

        public override object Clone()
        {
            return new GdiBrush(Manager)
            {
                brush = (System.Drawing.Brush)this.brush.Clone()
            };
        }
    }
}
