/*
 * An image element that also works as a button: it draws its image into the Location/Size
 * rectangle and raises Click when a mouse press lands inside that rectangle. Every constructor
 * stores the image (given, or created from a path through the shared manager), position and size,
 * sets the Strech draw mode, and subscribes both the drawing and the mouse-down handlers. Two
 * overloads also attach a Click handler right away.
 */
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using System.Drawing;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using Image = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Image;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// Klasa za box sa slikom koja je dugme.
    /// </summary>
    public class ImageButton : SubElement
    {
        /// <summary>
        /// The cast makes a bare null pick the Image overload rather than the string one, giving an
        /// empty button at zero position and size.
        /// </summary>
        internal ImageButton() : this((Image)null, new PointF(), new SizeF()) { }
        /// <summary>
        /// Kreira box.
        /// </summary>
        public ImageButton(Image Image, PointF Location, SizeF Size)
        {
            this.Content = Image;
            this.Location = Location;
            this.Size = Size;
            this.Draw += Image_Draw;
            this.DrawOption = DrawImageOptionss.Strech;
            this.MDown += ImageButton_MDown;
        }
        /// <summary>
        /// Kreira box.
        /// </summary>
        public ImageButton(string Path, PointF Location, SizeF Size)
        {
            this.Content = MainGraphic.Manager.CreateImage(Path);
            this.Location = Location;
            this.Size = Size;
            this.Draw += Image_Draw;
            this.DrawOption = DrawImageOptionss.Strech;
            this.MDown += ImageButton_MDown;
        }
        /// <summary>
        /// Kreira box.
        /// </summary>
        public ImageButton(Image Image, PointF Location, SizeF Size, ElementChanged<ImageButton> Click)
        {
            this.Content = Image;
            this.Location = Location;
            this.Size = Size;
            this.Draw += Image_Draw;
            this.DrawOption = DrawImageOptionss.Strech;
            this.MDown += ImageButton_MDown;
            // this.Click is the event and the bare Click is the parameter, so the passed handler
            // is subscribed; a null argument leaves the event unchanged.
            this.Click += Click;
        }
        /// <summary>
        /// Kreira box.
        /// </summary>
        public ImageButton(string Path, PointF Location, SizeF Size, ElementChanged<ImageButton> Click)
        {
            this.Content = MainGraphic.Manager.CreateImage(Path);
            this.Location = Location;
            this.Size = Size;
            this.Draw += Image_Draw;
            this.DrawOption = DrawImageOptionss.Strech;
            this.MDown += ImageButton_MDown;
            this.Click += Click;
        }

        /// <summary>
        /// Hit-tests the press against Location and Size. On a hit it raises Click, but only if
        /// someone subscribed, and returns true even with no handler, so the press counts as
        /// handled. Outside the rectangle it returns false. The MouseEvents argument is not
        /// checked, so any press triggers it.
        /// </summary>
        bool ImageButton_MDown(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location, Size)))
            {
                if (Click != null) Click(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputes the target rectangle on each paint, so later changes to Location, Size or the
        /// image appear without re-subscribing.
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
        /// <summary>
        /// On predstavlja pritiskanje na dugme.
        /// </summary>
        public event ElementChanged<ImageButton> Click;
    }
}
