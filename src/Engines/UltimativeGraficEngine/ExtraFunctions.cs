using System;
using System.Drawing;
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// How an image is drawn into a rectangle
    /// </summary>
    public enum DrawImageOptionss
    {
        /// <summary>
        /// The image is stretched to the rectangle
        /// </summary>
        Strech,
        /// <summary>
        /// The image keeps its proportions and covers the rectangle; what lies outside is cut off
        /// </summary>
        Fill
    }

    /// <summary>
    /// Helpers shared by cells and sub elements
    /// </summary>
    public static class ExtraFunctions
    {
        /// <summary>
        /// Whether the rectangle contains the point, edges included
        /// </summary>
        public static bool Inner(Vector2 p, RectangleF r)
        {
            return Maths.Tools.Inner((PointF)p, r);
        }

        public static bool Inner(this Point p, RectangleF r)
        {
            return Maths.Tools.Inner(p, r);
        }

        public static bool Inner(this PointF p, RectangleF r)
        {
            return Maths.Tools.Inner(p, r);
        }

        /// <summary>
        /// Draws the image into r; a null image draws nothing
        /// </summary>
        public static void Draw(Graphic.Image image, Graphic.Graphics g, RectangleF r, DrawImageOptionss option)
        {
            if (image == null)
                return;
            if (option == DrawImageOptionss.Strech)
            {
                g.DrawImage(image, r);
                return;
            }
            // The larger of both factors lets the image cover r; it is centred on r.
            float f = Math.Max(r.Width / image.Width, r.Height / image.Height);
            SizeF s = new SizeF(image.Width * f, image.Height * f);
            g.Clip.AppendClip(r);
            g.DrawImage(image, new RectangleF(r.X + (r.Width - s.Width) / 2, r.Y + (r.Height - s.Height) / 2, s.Width, s.Height));
            g.Clip.RemoveClip();
        }
    }
}
