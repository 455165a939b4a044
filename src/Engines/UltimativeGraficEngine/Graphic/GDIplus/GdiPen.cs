using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiPen : Pen
    {
        public System.Drawing.Pen pen;

        public GdiPen(GraphicsManager manager) : base(manager)
        {

        }

        public override float Width
        {
            get { return pen.Width; }
        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            base.Dispose();
            // Each clone owns its own native pen, so disposing one leaves the others usable.
            pen.Dispose();
        }

        public override object Clone()
        {
            return new GdiPen(Manager)
            {
                pen = (System.Drawing.Pen)this.pen.Clone()
            };
        }
    }
}
