/*
 * Abstract drawing surface. Subclasses draw and measure on a native surface, and this class adds
 * overloads that turn centers, radii, locations and sizes into the rectangle forms. Each instance
 * owns one Transform and one Clip, created through the manager by Initialize; both stay null until
 * a subclass calls it. MeasureCharInfo returns the width and line number of each character.
 */
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class Graphics : GraphicElement
    {
        Transform transform;
        Clip clip;

        public abstract void Clear(System.Drawing.Color color);
        public abstract void DrawLine(Pen pen, Vector2 start, Vector2 stop);
        public void DrawEllipse(Pen pen, Vector2 middle, float radius)
        {
            // Example: middle (50, 40) with radius 10 gives RectangleF(40, 30, 20, 20), which is
            // the ellipse's bounding box.
            var rad = new Vector2(radius, radius);
            DrawEllipse(pen, new System.Drawing.RectangleF(middle - rad, rad + rad));
        }
        public void DrawEllipse(Pen pen, Vector2 middle, float radiusX, float radiusY)
        {
            // Radii are given per axis: middle (50, 40) with radii (10, 5) gives RectangleF(40,
            // 35, 20, 10).
            var rad = new Vector2(radiusX, radiusY);
            DrawEllipse(pen, new System.Drawing.RectangleF(middle - rad, rad + rad));
        }
        public abstract void DrawEllipse(Pen pen, System.Drawing.RectangleF circle);
        public void DrawRectangle(Pen pen, Vector2 location, Vector2 size)
        {
            DrawRectangle(pen, new System.Drawing.RectangleF(location, size));
        }
        public void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            DrawRectangle(pen, new System.Drawing.RectangleF(x, y, width, height));
        }
        public abstract void DrawRectangle(Pen pen, System.Drawing.RectangleF rect);
        public abstract void DrawPolygon(Pen pen, Vector2[] position);

        public void DrawImage(Image image, Vector2 location)
        {
            // Draws the image at its own size, with location as its top-left corner.
            DrawImage(image, new System.Drawing.RectangleF(location, image.Size));
        }
        public abstract void DrawImage(Image image, System.Drawing.RectangleF rect);
        public abstract void DrawString(string s, Font font, Brush brush, Vector2 location);

        public void FillEllipse(Brush brush, Vector2 middle, float radius)
        {
            // Builds the same bounding box as DrawEllipse: the center minus the radius, twice the
            // radius wide.
            var rad = new Vector2(radius, radius);
            FillEllipse(brush, new System.Drawing.RectangleF(middle - rad, rad + rad));
        }
        public void FillEllipse(Brush brush, Vector2 middle, float radiusX, float radiusY)
        {
            var rad = new Vector2(radiusX, radiusY);
            FillEllipse(brush, new System.Drawing.RectangleF(middle - rad, rad + rad));
        }
        public abstract void FillEllipse(Brush brush, System.Drawing.RectangleF circle);

        public void FillRectangle(Brush brush, Vector2 location, Vector2 size)
        {
            FillRectangle(brush, new System.Drawing.RectangleF(location, size));
        }
        public void FillRectangle(Brush brush, float x, float y, float width, float height)
        {
            FillRectangle(brush, new System.Drawing.RectangleF(x, y, width, height));
        }
        public abstract void FillRectangle(Brush brush, System.Drawing.RectangleF rect);
        public abstract void FillPolygon(Brush brush, Vector2[] position);
        public abstract Vector2 MeasureString(string s, Font font);
        public abstract TextInfo[] MeasureCharInfo(string s, Font font);

        public Graphics(GraphicsManager manager) : base(manager)
        {
            AutoDispose = false;
        }
        /// <summary>
        /// Must run after the subclass has its native surface in place, because the manager reads
        /// that surface to bind the transform and the clip.
        /// </summary>
        protected void Initialize()
        {
            transform = Manager.CreateTransform(this);
            clip = Manager.CreateClip(this);
        }

        public Transform Transform
        {
            get { return transform; }
        }
        public Clip Clip
        {
            get { return clip; }
        }
    }
}
