/*
 * Applies translate, scale and rotate either to a live GDI+ surface or to a detached matrix. When
 * graphics is set, every call acts on the surface itself; when it is null, the same calls act on
 * matrix. StoreTransform returns a detached copy that ReloadTransform can later put back. The
 * point methods map coordinates through whichever matrix is in use.
 */
using System.Drawing;
using Matrix = System.Drawing.Drawing2D.Matrix;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiTransform : Transform
    {
        public System.Drawing.Graphics graphics;
        public Matrix matrix;

        public GdiTransform(GraphicsManager manager) : base(manager)
        {
            // The base constructor added this transform to the dispose worker, and it is taken off
            // here.
            Manager.DisposeWorkerRemove(this);
        }
        /// <summary>
        /// GDI+ prepends by default, so later calls apply to points first: Translate(10, 0)
        /// followed by Scale(2, 2) maps (1, 0) to (12, 0).
        /// </summary>
        public override void TranslateTransform(float x, float y)
        {
            if (graphics == null)
                matrix.Translate(x, y);
            else
                graphics.TranslateTransform(x, y);
        }
        public override void ScaleTransform(float x, float y)
        {
            if (graphics == null)
                matrix.Scale(x, y);
            else
                graphics.ScaleTransform(x, y);
        }
        public override void RotateTransform(float rotation)
        {
            if (graphics == null)
                matrix.Rotate(rotation);
            else
                graphics.RotateTransform(rotation);
        }

        public override Transform StoreTransform()
        {
            // The matrix is cloned so that later changes to this transform do not reach the stored
            // one.
            return new GdiTransform(Manager) { matrix = (graphics == null ? matrix : graphics.Transform).Clone() };
        }
        public override void ReloadTransform(Transform transform)
        {
            // In detached mode the stored object itself is taken, so later calls here also change
            // the transform that was passed in.
            if (graphics == null)
                matrix = (transform as GdiTransform).matrix;
            else
                graphics.Transform = (transform as GdiTransform).matrix;
        }
        public override void Normalize()
        {
            if (graphics == null)
                matrix = new Matrix();
            else
                graphics.ResetTransform();
        }
        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override Vector2 TransformPointToWorld(Vector2 local)
        {
            Matrix m = graphics == null ? matrix : graphics.Transform;
            System.Drawing.PointF[] points = new[] { (PointF)local };
            m.TransformPoints(points);
            return (Vector2)points[0];
        }


        public override Vector2 TransformPointToLocal(Vector2 world)
        {
            Matrix m = graphics == null ? matrix : graphics.Transform;
            // The matrix is cloned before Invert so the held matrix is not inverted in place.
            // After Translate(10, 5), world (12, 7) maps to local (2, 2).
            m = m.Clone();
            m.Invert();
            System.Drawing.PointF[] points = new[] { (PointF)world };
            m.TransformPoints(points);
            return (Vector2)points[0];
        }
    }
}
