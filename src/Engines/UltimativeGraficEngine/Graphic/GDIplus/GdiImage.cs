/*
 * Holds a native GDI+ image, its cached native graphics once it has been drawn into, and, for an
 * image loaded from a file, the path and the open stream. Dispose frees each of these that is
 * present.
 */
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiImage : Image
    {
        public System.Drawing.Image image;
        public System.Drawing.Graphics graphics;
        internal string path;
        internal System.IO.Stream stream;

        public GdiImage(GraphicsManager manager) : base(manager)
        {
        }

        /// <summary>
        /// Converts the native pixel size. Path stays null unless the image was loaded from a file.
        /// </summary>
        public override Vector2 Size
        {
            get { return (Vector2)this.image.Size; }
        }

        public override string Path
        {
            get { return this.path; }
        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            base.Dispose();
            image.Dispose();
            // Only an image loaded from a file holds its stream.
            stream?.Dispose();
            // The graphics exists only if GetGraphics was called on this image.
            if (graphics != null)
                graphics.Dispose();
        }
    }
}
