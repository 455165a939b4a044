 
/*
 * Holds the position and size of a visual element, plus a port offset and port size. When
 * IsRelative is set, Location and Size are fractions of an outer size, and MakeNonRelative turns
 * them into absolute units.
 */
using System.Windows.Forms;
using System.Drawing;
 
namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    public class VisualOptions
    {
        public PointF Location;
        public SizeF Size;
        public PointF PortOffset;
        public SizeF PortSize;
        public bool IsRelative;
        public VisualOptions(PointF Location, SizeF Size, PointF PortOffset, SizeF PortSize)
        {
            this.Location = Location;
            this.Size = Size;
            this.PortOffset = PortOffset;
            this.PortSize = PortSize;
        }
        public VisualOptions(PointF Location, SizeF Size, bool IsRelative, PointF PortOffset, SizeF PortSize)
        {
            this.Location = Location;
            this.Size = Size;
            this.IsRelative = IsRelative;
            this.PortOffset = PortOffset;
            this.PortSize = PortSize;
        }
 
        /// <summary>
        /// The port covers the whole size at zero offset, and IsRelative stays false.
        /// </summary>
        public VisualOptions(PointF Location, SizeF Size)
            : this(Location, Size, new PointF(), Size)
        { }
        /// <summary>
        /// Example: Location (0.5, 0.25) and Size (0.5, 0.5) with an outer size of 200x100 give
        /// (100, 25) and 100x50. Port values pass through unscaled, and a non-relative instance is
        /// returned itself, not copied.
        /// </summary>
        public VisualOptions MakeNonRelative(SizeF OuterSize)
        {
            if (this.IsRelative)
                return new VisualOptions(new PointF(this.Location.X * OuterSize.Width, this.Location.Y * OuterSize.Height), new SizeF(this.Size.Width * OuterSize.Width, this.Size.Height * OuterSize.Height), false, this.PortOffset, this.PortSize);
            else
                return this;
        }
    }
}
