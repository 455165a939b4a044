/*
 * Holds a cell's sub-elements as a list and passes mouse events and drawing to them in list order,
 * in one of two coordinate modes: a VisualOptions view that maps between view space and a scaled,
 * offset port space, or a plain rectangle. Each mouse method converts the point, rounds it to
 * whole units and stops at the first element that reports the event handled. Each draw method
 * saves the caller's transform, gives every element a fresh transform and its own clip, and
 * restores the transform at the end. Clone keeps the holder's runtime type and clones every
 * element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using U = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using G = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// SubElementHolder verwaltet SubElemente für einen Cell
    /// </summary>
    public class SubElementHolder : List<SubElement>, ICloneable
    {

        #region Internal

        /// <summary>
        /// Maps a point from parent coordinates into the view's port space: remove the view's
        /// location, scale by port size over view size, then remove the port offset. Example:
        /// location 100, offset 0, view width 200, port width 400 turns x=150 into x=100.
        /// </summary>
        internal bool MDown(VisualOptions vo, Vector2 p, MouseEvents e)
        {
            var pf = (PointF)p - new SizeF(vo.Location);
            pf = new PointF(pf.X * vo.PortSize.Width / vo.Size.Width - vo.PortOffset.X, pf.Y * vo.PortSize.Height / vo.Size.Height - vo.PortOffset.Y);
            p = (Vector2)Point.Round(pf);
            // Elements are asked in index order, and the first to return true consumes the event,
            // so later elements never see it.
            for (int i = 0; i < this.Count; i++)
                if (this[i].DoMDown(p, e))
                    return true;
            return false;
        }
        internal bool MMove(VisualOptions vo, Vector2 p, MouseEvents e)
        {
            var pf = (PointF)p - new SizeF(vo.Location);
            pf = new PointF(pf.X * vo.PortSize.Width / vo.Size.Width - vo.PortOffset.X, pf.Y * vo.PortSize.Height / vo.Size.Height - vo.PortOffset.Y);
            // Uses the same port mapping and first-handler-wins order as MDown.
            p = (Vector2)Point.Round(pf);
            for (int i = 0; i < this.Count; i++)
                if (this[i].DoMMove(p, e))
                    return true;
            return false;
        }
        internal bool MUp(VisualOptions vo, Vector2 p, MouseEvents e)
        {
            var pf = (PointF)p - new SizeF(vo.Location);
            pf = new PointF(pf.X * vo.PortSize.Width / vo.Size.Width - vo.PortOffset.X, pf.Y * vo.PortSize.Height / vo.Size.Height - vo.PortOffset.Y);
            p = (Vector2)Point.Round(pf);
            for (int i = 0; i < this.Count; i++)
                if (this[i].DoMUp(p, e))
                    return true;
            return false;
        }

        internal void Draw(G.Graphics g, VisualOptions vo)
        {
            var callerTransform = g.Transform.StoreTransform();

            // These three steps are the reverse of the mouse mapping, using location, then the
            // view-to-port ratio (the inverse of the mouse scale), then the port offset.
            g.Transform.TranslateTransform(vo.Location.X, vo.Location.Y);
            g.Transform.ScaleTransform(vo.Size.Width / vo.PortSize.Width, vo.Size.Height / vo.PortSize.Height);
            g.Transform.TranslateTransform(vo.PortOffset.X, vo.PortOffset.Y);

            // Reloaded before each element, so transform changes made by one element do not carry
            // into the next.
            var portTransform = g.Transform.StoreTransform();
            for (int i = 0; i < this.Count; i++)
            {
                g.Transform.ReloadTransform(portTransform);
                // Clipping elements are cut to their own bounds inside the visible port window;
                // the others may draw anywhere in that window, which spans -PortOffset to PortSize
                // - PortOffset.
                if (this[i].EnableClip)
                    g.Clip.AppendClip(GetRect(vo, this[i].Location, this[i].Size));
                else
                    g.Clip.AppendClip(new RectangleF(-vo.PortOffset.X, -vo.PortOffset.Y, vo.PortSize.Width, vo.PortSize.Height));
                this[i].DoDraw(g);
                // Each AppendClip is paired with a RemoveClip, so the clip stack is back at the
                // caller's state after every element.
                g.Clip.RemoveClip();
            }

            // Restores the caller's transform, so the port scaling does not leak into later
            // drawing.
            g.Transform.ReloadTransform(callerTransform);
        }
        #endregion





        internal bool MDown(RectangleF r, Vector2 p, MouseEvents e)
        {
            // The point is shifted by adding r.Location with no scaling: p (5,5) with r at (10,20)
            // becomes (15,25) before dispatch.
            var pf = (PointF)p + new SizeF(r.Location);
            p = (Vector2)Point.Round(pf);
            for (int i = 0; i < this.Count; i++)
                if (this[i].DoMDown(p, e))
                    return true;
            return false;
        }
        internal bool MMove(RectangleF r, Vector2 p, MouseEvents e)
        {
            var pf = (PointF)p + new SizeF(r.Location);
            p = (Vector2)Point.Round(pf);
            for (int i = 0; i < this.Count; i++)
                if (this[i].DoMMove(p, e))
                    return true;
            return false;
        }
        internal bool MUp(RectangleF r, Vector2 p, MouseEvents e)
        {
            var pf = (PointF)p + new SizeF(r.Location);
            p = (Vector2)Point.Round(pf);
            for (int i = 0; i < this.Count; i++)
                if (this[i].DoMUp(p, e))
                    return true;
            return false;
        }

        internal void Draw(G.Graphics g, RectangleF r)
        {
            var callerTransform = g.Transform.StoreTransform();
            // Captured together with callerTransform, so no transform is applied and elements draw
            // in the caller's own coordinates.
            var elementTransform = g.Transform.StoreTransform();
            for (int i = 0; i < this.Count; i++)
            {
                g.Transform.ReloadTransform(elementTransform);
                // A clipping element is clipped to the overlap of its own bounds and r; otherwise
                // it gets r itself.
                if (this[i].EnableClip)
                    g.Clip.AppendClip(RectangleF.Intersect(r, new RectangleF(this[i].Location, this[i].Size)));
                else
                    g.Clip.AppendClip(r);
                this[i].DoDraw(g);
                g.Clip.RemoveClip();
            }

            g.Transform.ReloadTransform(callerTransform);
        }

        /// <summary>
        /// Cuts an element rectangle to the visible port window [-PortOffset, PortSize - PortOffset]
        /// on each axis. Example: offset X -10, element X 4 width 20 gives X 10 width 14. The result
        /// is not clamped, so it can end with negative width.
        /// </summary>
        private RectangleF GetRect(VisualOptions vo, PointF p, SizeF s)
        {
            var r = new RectangleF(p, s);
            if (-vo.PortOffset.X > p.X)
            {
                r.X = -vo.PortOffset.X;
                r.Width -= -vo.PortOffset.X - p.X;
            }
            // Right overhang is cut from the width only: offset 0, port width 100, element X 90
            // width 20 gives width 10.
            if (vo.PortSize.Width - vo.PortOffset.X < p.X + s.Width)
                r.Width -= p.X + s.Width - vo.PortSize.Width + vo.PortOffset.X;
            if (-vo.PortOffset.Y > p.Y)
            {
                r.Y = -vo.PortOffset.Y;
                r.Height -= -vo.PortOffset.Y - p.Y;
            }
            if (vo.PortSize.Height - vo.PortOffset.Y < p.Y + s.Height)
                r.Height -= p.Y + s.Height - vo.PortSize.Height + vo.PortOffset.Y;
            return r;
        }


        public T Add<T>(T element) where T : SubElement
        {
            // Returns the same element, so a caller can add it and keep a typed reference in one
            // expression.
            base.Add(element);
            return element;
        }

        public SubElementHolder Clone()
        {
            // The nonPublic flag lets a subclass with a non-public parameterless constructor clone
            // as its own type; only the elements are copied, not other holder state.
            var t = Activator.CreateInstance(this.GetType(), true) as SubElementHolder;
            
            // Each element is copied by its own Clone, so the copy shares state with the original
            // only as far as those methods do.
            t.AddRange(this.ConvertAll(se => se.Clone()).ToArray());
            return t;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

}
