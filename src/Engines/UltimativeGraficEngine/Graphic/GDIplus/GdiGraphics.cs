/*
 * Carries out drawing calls on one System.Drawing.Graphics. Each pen or brush call follows the
 * same order: reject a null argument, call RefreshRessources to rebuild a native object the
 * dispose worker freed, draw, then call DisposeWorkerWait on the element. Text measuring brackets
 * the font with BeginDraw and EndDraw instead. The casts to GdiPen, GdiBrush, GdiFont and GdiImage
 * need elements made by the GDI+ manager.
 */
using System;
using System.Drawing;
using System.Linq;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiGraphics : Graphics
    {
        public System.Drawing.Graphics graphics;

        public GdiGraphics(GraphicsManager manager, System.Drawing.Graphics graphics)
            : base(manager)
        {
            // This field is set before Initialize, because the manager's CreateTransform and
            // CreateClip read it to bind to the native surface.
            this.graphics = graphics;
            Initialize();
            // The base constructor added this wrapper to the dispose worker, and it is taken off
            // here, as its Transform and Clip are.
            Manager.DisposeWorkerRemove(this);
        }

        public override void DrawLine(Pen pen, Vector2 start, Vector2 stop)
        {
            if (pen == null)
                throw new ArgumentNullException("pen");
            pen.RefreshRessources();
            graphics.DrawLine((pen as GdiPen).pen, start, stop);
            Manager.DisposeWorkerWait(pen);
        }

        public override void DrawEllipse(Pen pen, RectangleF circle)
        {
            if (pen == null)
                throw new ArgumentNullException("pen");
            pen.RefreshRessources();
            graphics.DrawEllipse((pen as GdiPen).pen, circle);
            Manager.DisposeWorkerWait(pen);
        }
        public override void DrawRectangle(Pen pen, RectangleF rect)
        {
            if (pen == null)
                throw new ArgumentNullException("pen");
            pen.RefreshRessources();
            // GDI+ gets whole pixels here: RectangleF(0.4, 1.6, 10.7, 2.2) becomes Rectangle(0, 2,
            // 11, 2).
            graphics.DrawRectangle((pen as GdiPen).pen, Rectangle.Round(rect));
            Manager.DisposeWorkerWait(pen);
        }
        public override void DrawPolygon(Pen pen, Vector2[] position)
        {
            if (pen == null)
                throw new ArgumentNullException("pen");
            pen.RefreshRessources();
            // Each Vector2 is converted to a PointF, keeping the same order.
            PointF[] points = position.ToList().ConvertAll(v => (PointF)v).ToArray();
            graphics.DrawPolygon((pen as GdiPen).pen, points);
            Manager.DisposeWorkerWait(pen);
        }
        public override void DrawString(string s, Font font, Brush brush, Vector2 location)
        {
            // A null string draws nothing and is returned before the font and brush are checked.
            if (s == null)
                return;
            if (font == null)
                throw new ArgumentNullException("font");
            if (brush == null)
                throw new ArgumentNullException("brush");
            font.RefreshRessources();
            brush.RefreshRessources();
            graphics.DrawString(s, (font as GdiFont).font, (brush as GdiBrush).brush, location);
            Manager.DisposeWorkerWait(font);
            Manager.DisposeWorkerWait(brush);
        }
        public override void DrawImage(Engines.UltimativeGraficEngine.Graphic.Image image, System.Drawing.RectangleF rect)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            graphics.DrawImage((image as GdiImage).image, rect);
        }

        public override void FillEllipse(Brush brush, RectangleF circle)
        {
            if (brush == null)
                throw new ArgumentNullException("brush");
            brush.RefreshRessources();
            graphics.FillEllipse((brush as GdiBrush).brush, circle);
            Manager.DisposeWorkerWait(brush);
        }
        public override void FillRectangle(Brush brush, RectangleF rect)
        {
            if (brush == null)
                throw new ArgumentNullException("brush");
            brush.RefreshRessources();
            graphics.FillRectangle((brush as GdiBrush).brush, rect);
            Manager.DisposeWorkerWait(brush);
        }
        public override void FillPolygon(Brush brush, Vector2[] position)
        {
            if (brush == null)
                throw new ArgumentNullException("brush");
            brush.RefreshRessources();
            PointF[] points = position.ToList().ConvertAll(v => (PointF)v).ToArray();
            graphics.FillPolygon((brush as GdiBrush).brush, points);
            Manager.DisposeWorkerWait(brush);
        }

        public override Vector2 MeasureString(string s, Font font)
        {
            // A null string measures as a zero vector.
            if (s == null)
                return default(Vector2);
            if (font == null)
                throw new ArgumentNullException("font");
            // BeginDraw waits for the dispose worker and rebuilds the font if it was freed. It
            // also keeps the font's ResetEvent reset until EndDraw.
            font.BeginDraw();
            var size = graphics.MeasureString(s, (font as GdiFont).font);
            font.EndDraw();
            return (Vector2)size;
        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Clear(System.Drawing.Color color)
        {
            graphics.Clear(color);
        }

        public override TextInfo[] MeasureCharInfo(string s, Font font)
        {
            // Null and empty strings give an empty array, before the font is checked.
            if(string.IsNullOrEmpty(s))
                return new TextInfo[0];
            if (font == null)
                throw new ArgumentNullException("font");
            font.BeginDraw();
            // The layout box has no practical limit, so the text is measured without wrapping into
            // that area. Each character is one measured range; GDI+ takes at most 32 ranges a call.
            var regions = new System.Collections.Generic.List<Region>();
            // Example: a string of 70 characters is measured in three calls with 32, 32 and 6
            // ranges, which gives 70 regions in string order.
            for (int start = 0; start < s.Length; start += 32)
            {
                using (var format = new StringFormat(StringFormat.GenericDefault))
                {
                    format.SetMeasurableCharacterRanges(Enumerable.Range(start, Math.Min(32, s.Length - start)).Select(c => new CharacterRange(c, 1)).ToArray());
                    regions.AddRange(graphics.MeasureCharacterRanges(s, (font as GdiFont).font, new RectangleF(0, 0, Single.MaxValue, Single.MaxValue), format));
                }
            }
            font.EndDraw();
            // There is one region per character, so regions[i] belongs to s[i].
            TextInfo[] infos = new TextInfo[regions.Count];
            int lineIndex = 0;
            float oldTop = 0;
            float totalWidth = 0;
            for (int i = 0; i < regions.Count; i++)
            {
                RectangleF rect = regions[i].GetBounds(graphics);
                // The first character sets the reference top. After that, each rise of the top
                // starts a new line index.
                if (i == 0)
                    oldTop = rect.Top;
                else
                    if (rect.Top > oldTop)
                    {
                        lineIndex++;
                        oldTop = rect.Top;
                    }
                // TotalWidth is a running sum over the whole string and does not restart on a new
                // line: widths 7, 5, 7 give 7, 12, 19.
                totalWidth += rect.Width;
                TextInfo inf = new TextInfo();
                inf.Index = i;
                inf.Line = lineIndex;
                inf.Text = s[i];
                inf.TotalWidth = totalWidth;
                inf.Width = rect.Width;
                infos[i] = inf;
            }
            return infos;
        }
    }
}
