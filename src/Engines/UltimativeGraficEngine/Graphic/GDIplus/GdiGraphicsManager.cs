/*
 * Builds the GDI+ graphic elements and binds them to native System.Drawing objects. Setting
 * GraphicsId to GDI+ makes each element constructor check SupportGraphicsId against it. Transforms
 * and clips are bound to an existing GdiGraphics, and graphics are created over an image. Fonts,
 * brushes, pens, images and displays wrap new native objects.
 */
using System;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using Font = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Font;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiGraphicsManager : GraphicsManager
    {
        public GdiGraphicsManager() : base()
        {
            GraphicsId = "GDI+";
        }

        #region Global

        public override Transform CreateTransform(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            // The transform is bound to the live native graphics, so its operations act on that
            // surface directly. Its matrix holds a copy of the surface's transform as it was at
            // creation.
            return new GdiTransform(this)
            {
                graphics = (graphics as GdiGraphics).graphics,
                matrix = (graphics as GdiGraphics).graphics.Transform
            };
        }
        public override Clip CreateClip(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            return new GdiClip(this)
            {
                graphics = (graphics as GdiGraphics).graphics,
            };
        }


        #endregion

        #region Creation

        public override Graphics CreateGraphics(Image image)
        {
            if(image == null)
                throw new ArgumentNullException("image");
            // The native graphics is created once per image and cached, so every later call wraps
            // the same surface. GdiImage.Dispose frees it.
            if ((image as GdiImage).graphics == null)
                (image as GdiImage).graphics = System.Drawing.Graphics.FromImage((image as GdiImage).image);
            return new GdiGraphics(this, (image as GdiImage).graphics);
        }

        public override Font CreateFont(string name, float height)
        {
            // height is passed to GDI+ as the em size, which is in points by default.
            return new GdiFont(this) { font = new System.Drawing.Font(name, height) };
        }
        public override Font CreateFont(Font.FontGenerics font, float height)
        {
            switch (font)
            {
                case Font.FontGenerics.Monospace:
                    return new GdiFont(this) { font = new System.Drawing.Font(FontFamily.GenericMonospace, height) };
                case Font.FontGenerics.SansSerif:
                    return new GdiFont(this) { font = new System.Drawing.Font(FontFamily.GenericSansSerif, height) }; 
                case Font.FontGenerics.Serif:
                    return new GdiFont(this) { font = new System.Drawing.Font(FontFamily.GenericSerif, height) };
                default:
                    // Reached only for values outside the three named members, such as an integer
                    // cast to the enum.
                    throw new NotSupportedException("cannot found " + font.ToString());
            }
        }
        public override Brush CreateBrush(Color color)
        {
            return new GdiBrush(this) { brush = new SolidBrush(color) };
        }
        public override Brush CreateBrush(Engines.UltimativeGraficEngine.Graphic.Image image)
        {
            // The image must be a GdiImage; its bitmap becomes the texture.
            return new GdiBrush(this) { brush = new TextureBrush((image as GdiImage).image) };
        }
        public override Pen CreatePen(Color color, float width)
        {
            return new GdiPen(this) { pen = new System.Drawing.Pen(color, width) };
        }

        public override Engines.UltimativeGraficEngine.Graphic.Image CreateImage(string filepath)
        {
            // The file stream is opened and handed to Bitmap, which needs the stream to stay open
            // for the bitmap's lifetime; the image closes it when it is disposed.
            var stream = System.IO.File.OpenRead(filepath);
            return new GdiImage(this) { image = new Bitmap(stream), path = filepath, stream = stream };
        }
        public override Engines.UltimativeGraficEngine.Graphic.Image CreateImage(System.Drawing.Image image)
        {
            // The given image is wrapped as it is, with no path or stream, and GdiImage.Dispose
            // will dispose it.
            return new GdiImage(this) { image = image };
        }

        public override Display CreateDisplay(DisplayOptions options)
        {
            return new GdiDisplay(this, options);
        }

        #endregion
    }
}
