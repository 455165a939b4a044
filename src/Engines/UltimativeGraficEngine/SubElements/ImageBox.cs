/*
 * Draws an image into the rectangle formed by the element's Location and Size, using the chosen
 * draw mode. Each public constructor stores the image (given directly, or created from a path
 * through the shared graphics manager), sets position and size, defaults the mode to Strech and
 * subscribes the drawing routine to Draw.
 */
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using System.Drawing;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using Image = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Image;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// Klasa za box sa slikom.
    /// </summary>
    public class ImageBox : SubElement
    {
        /// <summary>
        /// The cast makes a bare null pick the Image overload rather than the string one, giving an
        /// empty box at zero position and size.
        /// </summary>
        internal ImageBox() : this((Image)null, new PointF(), new SizeF()) { }
        /// <summary>
        /// Kreira box.
        /// </summary>
        public ImageBox(Image Image, PointF Location, SizeF Size)
        {
            this.Content = Image;
            this.Location = Location;
            this.Size = Size;
            this.Draw += Image_Draw;
            this.DrawOption = DrawImageOptionss.Strech;
        }
        /// <summary>
        /// Kreira box.
        /// </summary>
        public ImageBox(string Path, PointF Location, SizeF Size)
        {
            this.Content = MainGraphic.Manager.CreateImage(Path);
            this.Location = Location;
            this.Size = Size;
            this.Draw += Image_Draw;
            this.DrawOption = DrawImageOptionss.Strech;
        }

        /// <summary>
        /// Builds the rectangle anew on every paint, so changes to Location, Size, Content or
        /// DrawOption show on the next draw without re-subscribing.
        /// </summary>
        void Image_Draw(object Sender, Graphic.Graphics g)
        {
            ExtraFunctions.Draw(Content, g, new RectangleF(Location, Size), DrawOption);
        }

        /// <summary>
        /// Dohvata ili postavlja sliku.
        /// </summary>
        [NormalCellPrefix("Image", null)]
        public Image Content { get; set; }
        /// <summary>
        /// Dohvata ili postavlja način vađenja slike.
        /// </summary>
        [NormalCellPrefix("DrawOption", DrawImageOptionss.Strech)]
        public DrawImageOptionss DrawOption { get; set; }
    }
}
