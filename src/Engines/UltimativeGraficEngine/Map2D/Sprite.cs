/*
 * A movable map object with a fractional position and size, belonging to one Map. Move shifts its
 * position and renormalises it with the map's segment size. When drawn, DoDraw skips sprites
 * outside the map's visible area and moves the graphics origin to the sprite's offset from the
 * map's current location. It then draws the optional image and the Draw event handlers before
 * restoring the transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    public class Sprite<T> where T : MapCell, new()
    {
        public MapPosF Location;

        public System.Drawing.SizeF Size;

        private DrawingHandle DrawMethod;

        public Engines.UltimativeGraficEngine.Graphic.Image Image = null;

        public Map<T> Owner { get; private set; }


        public Sprite(MapPosF Location, System.Drawing.SizeF Size, Map<T> Owner)
        {
            this.Location = Location;
            this.Size = Size;
            this.Owner = Owner;
        }

        public Sprite(MapPosF Location, System.Drawing.SizeF Size, Map<T> Owner, UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Image Image) : this(Location, Size, Owner) { this.Image = Image; }

        public Sprite(MapPosF Location, System.Drawing.SizeF Size, Map<T> Owner, DrawingHandle DrawMethod) : this(Location, Size, Owner) { Draw += DrawMethod; }

        public Sprite(MapPosF Location, System.Drawing.SizeF Size, Map<T> Owner, UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Image Image, DrawingHandle DrawMethod) : this(Location, Size, Owner, Image) { Draw += DrawMethod; }

        public void Move(System.Drawing.SizeF distance)
        {
            // Adding to the cell part alone can leave it outside the segment. Optimize then
            // carries the overflow into SegmentPos using the owner's segment size.
            Location.CellPos += distance;
            Location.Optimize(Owner.DrawingOptions.SegmentSize);
        }

        public bool IsVisible()
        {
            // The explicit conversion rounds the cell up, so a sprite at cell 3.2 is tested as
            // cell 4.
            return Owner.VisPort().Contains((MapPos)Location);
        }

        public event DrawingHandle Draw
        {
            // Lock-free add: the new handler is combined with the last seen delegate, and the loop
            // retries if another thread replaced the field in between. This keeps concurrent
            // subscriptions from being lost.
            add
            {
                DrawingHandle current = this.DrawMethod;
                DrawingHandle assumed;
                do
                {
                    assumed = current;
                    DrawingHandle combined = (DrawingHandle)Delegate.Combine(assumed, value);
                    current = System.Threading.Interlocked.CompareExchange<DrawingHandle>(
                    ref this.DrawMethod, combined, assumed);
                }
                while ((object)current != (object)assumed);
            }
            remove
            {
                DrawingHandle current = this.DrawMethod;
                DrawingHandle assumed;
                do
                {
                    assumed = current;
                    DrawingHandle remaining = (DrawingHandle)Delegate.Remove(assumed, value);
                    current = System.Threading.Interlocked.CompareExchange<DrawingHandle>(
                    ref this.DrawMethod, remaining, assumed);
                }
                while ((object)current != (object)assumed);
            }
        }

        internal void DoDraw(UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics g)
        {
            if (!IsVisible()) return;


            // Saved before translating so that the map's transform can be restored for whatever is
            // drawn next.
            Engines.UltimativeGraficEngine.Graphic.Transform t = g.Transform.StoreTransform();

            //LeftTopCenterPos
            System.Drawing.SizeF s = MapPosF.DistSize(Owner.ActualLocation, Location, Owner.DrawingOptions.SegmentSize);
            // Cell distance times the drawn cell size gives the pixel offset. For example, 2.5
            // cells across with a DrawCellSize width of 32 translates by 80.
            g.Transform.TranslateTransform(s.Width * Owner.DrawingOptions.DrawCellSize.Width, s.Height * Owner.DrawingOptions.DrawCellSize.Height);
            // The image is drawn at the new origin with Size taken in the translated coordinate
            // space, not scaled by DrawCellSize.
            if (Image != null)
                g.DrawImage(Image, new System.Drawing.RectangleF(0, 0, Size.Width, Size.Height));

            // Handlers run after the image while the transform is still translated, so they draw
            // relative to the sprite.
            if (DrawMethod != null) DrawMethod(this, g);

            g.Transform.ReloadTransform(t);
        }
    }
}
