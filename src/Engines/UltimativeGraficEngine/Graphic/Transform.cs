/*
 * Abstract 2D transform of a drawing surface. It translates, scales and rotates, maps points
 * between local and world coordinates, and saves or restores its state through StoreTransform and
 * ReloadTransform. Normalize resets it to the identity. The vector and uniform overloads forward
 * to the abstract methods that take two floats.
 */
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class Transform : GraphicElement
    {
        /// <summary>
        /// moves origin
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public abstract void TranslateTransform(float x, float y);
        public void TranslateTransform(Vector2 delta)
        {
            TranslateTransform(delta.X, delta.Y);
        }

        /// <summary>
        /// zooms current buffer
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public abstract void ScaleTransform(float x, float y);
        public void ScaleTransform(Vector2 factor)
        {
            ScaleTransform(factor.X, factor.Y);
        }
        /// <summary>
        /// Uniform scale: a factor of 2 becomes ScaleTransform(2, 2).
        /// </summary>
        public void ScaleTransform(float factor)
        {
            ScaleTransform(factor, factor);
        }

        public abstract Vector2 TransformPointToWorld(Vector2 local);
        public abstract Vector2 TransformPointToLocal(Vector2 world);

        public abstract void RotateTransform(float rotation);


        public abstract Transform StoreTransform();
        public abstract void ReloadTransform(Transform transform);

        public Transform(GraphicsManager manager) : base(manager)
        {
            AutoDispose = true;
        }

        public abstract void Normalize();
    }
}
