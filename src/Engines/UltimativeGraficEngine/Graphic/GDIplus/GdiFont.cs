/*
 * Wraps a System.Drawing.Font for the GDI+ backend. The native font is replaced rather than
 * changed: SetSize, Clone and RefreshRessources each build a new native font from the current name
 * or family and the size.
 */
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiFont : Font
    {
        public System.Drawing.Font font;

        public GdiFont(GraphicsManager manager) : base(manager)
        {

        }

        public override float Height
        {
            // The font is refreshed first, so that a font the dispose worker freed is rebuilt.
            // Font.Height is the GDI+ line spacing in pixels.
            get { RefreshRessources(); return font.Height; }
        }

        public override string Name
        {
            get { return font.Name; }
        }

        public override void SetSize(float newSize)
        {
            // The new font is assigned before the old one is disposed, so the field never points
            // at a freed font.
            var old = font;
            font = new System.Drawing.Font(Name, newSize);
            old.Dispose();
        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            base.Dispose();
            font.Dispose();
        }

        public override object Clone()
        {
            return new GdiFont(Manager)
            {
                font = (System.Drawing.Font)this.font.Clone()
            };
        }

        public override bool RefreshRessources()
        {
            if (!base.RefreshRessources())
                return false;
            // Rebuilt from the family and size of the font object that was held.
            font = new System.Drawing.Font(font.FontFamily, font.Size);
            return true;
        }
    }
}
