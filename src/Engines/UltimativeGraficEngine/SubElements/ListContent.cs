using System.Drawing;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// The saved settings are loaded through ListContentSetter, which fills in the sizes, the
    /// offset and the ground.
    /// </summary>
    /// <summary>
    /// Predstavlja sadržaj liste.
    /// </summary>
    [NormalCellSetter(typeof(ListContent.ListContentSetter))]
    public class ListContent
    {
        /// <summary>
        /// Kreira sadržaj liste.
        /// </summary>
        internal ListContent(SizeF View, SizeF Size)
        {
            Ground = new CellGround();
            SubElements = new SubElementHolder();
            this.Size = Size;
            ViewSize = View;
        }

        /// <summary>
        /// On se poziva kad je potrebno nacrtati element liste.
        /// </summary>
        public event DrawingHandle Draw;
        /// <summary>
        /// On se poziva kad je pritisnuto na listu.
        /// </summary>
        public event MouseHandle MDown;
        /// <summary>
        /// On se poziva kad je pomerano u listi.
        /// </summary>
        public event MouseHandle MMove;
        /// <summary>
        /// On se poziva kad je otpušteno na listi.
        /// </summary>
        public event MouseHandle MUp;
        /// <summary>
        /// Predstavlja izgled pozadine liste na kojoj se iscrtavaju elementi.
        /// </summary>
        public CellGround Ground { get; private set; }
        /// <summary>
        /// Predstavlja elemente koji su prikazani u listi.
        /// </summary>
        public SubElementHolder SubElements { get; private set; }
        /// <summary>
        /// Predstavlja dimenzije cele liste.
        /// </summary>
        public SizeF Size { get; set; }
        /// <summary>
        /// Predstavlja dimenzije onog dela liste koji se prikazuje.
        /// </summary>
        public SizeF ViewSize { get; set; }
        /// <summary>
        /// Predstavlja poziciju gornjeg levog dela liste koji se prikazuje.
        /// </summary>
        public PointF Offset { get; set; }

        /// <summary>
        /// Iscrtava listu.
        /// </summary>
        internal void DoDraw(Graphic.Graphics g)
        {
            // The ground covers the whole content and is moved by minus the offset, so only the
            // scrolled part lands in view.
            Ground.Draw(g, (PointF)(-(Vector2)Offset), Size);

            var bm = g.Transform.StoreTransform();
            g.Transform.TranslateTransform(-Offset.X, -Offset.Y);
            // Elements get the visible rectangle in content coordinates, so they can skip anything
            // outside the view.
            SubElements.Draw(g, new RectangleF(Offset, ViewSize));
            if (Draw != null) Draw(this, g);
            g.Transform.ReloadTransform(bm);
        }

        /// <summary>
        /// Vrši pritisak miša na listi.
        /// </summary>
        internal bool DoMDown(Vector2 p, MouseEvents me)
        {
            // Child elements get the first chance at the press. If one handles it, the list's own
            // MDown handlers are not called.
            if (SubElements.MDown(new RectangleF(Offset, ViewSize), p, me))
                return true;
            // List handlers get the point in content coordinates, with the offset rounded to whole
            // pixels.
            p += (Vector2)new Size(Point.Round(Offset));
            if (MDown != null) return MDown(p, me);
            else return false;
        }

        /// <summary>
        /// Vrši otpuštanje miša na listi.
        /// </summary>
        internal bool DoMUp(Vector2 p, MouseEvents me)
        {
            if (SubElements.MUp(new RectangleF(Offset, ViewSize), p, me))
                return true;
            p += (Vector2)new Size(Point.Round(Offset));
            if (MUp != null) return MUp(p, me);
            else return false;
        }
        /// <summary>
        /// Vrši pomeranje miša na listi.
        /// </summary>
        internal bool DoMMove(Vector2 p, MouseEvents me)
        {
            if (SubElements.MMove(new RectangleF(Offset, ViewSize), p, me))
                return true;
            p += (Vector2)new Size(Point.Round(Offset));
            if (MMove != null) return MMove(p, me);
            else return false;
        }

        /// <summary>
        /// Dodaje element u listu.
        /// </summary>
        public T Add<T>(T element) where T : SubElement
        {
            // The element is returned with its own type, so a caller can add an element and keep
            // using it in a single expression.
            SubElements.Add(element);
            return element;
        }

        public class ListContentSetter : NormalCellSetter
        {
            public override object SetData(string prefix, OptionsSearchCollection group, object data)
            {
                // The object passed in must be a ListContent; any other type makes this cast
                // throw.
                ListContent l = (ListContent)data;

                // Any key missing from the saved settings falls back to zero.
                l.Size = new SizeF(group.GetFloat(prefix + "Size.X", 0f), group.GetFloat(prefix + "Size.Y", 0f));
                l.ViewSize = new SizeF(group.GetFloat(prefix + "ViewSize.X", 0f), group.GetFloat(prefix + "ViewSize.Y", 0f));
                l.Offset = new PointF(group.GetFloat(prefix + "Offset.X", 0f), group.GetFloat(prefix + "Offset.Y", 0f));

                // The ground is filled in under the sub-prefix "Ground.", on the list's existing
                // ground object.
                new CellGroundSetter().SetData(prefix + "Ground.", group, l.Ground);

                return l;
            }
        }
    }
}
