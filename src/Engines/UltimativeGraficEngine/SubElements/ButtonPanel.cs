/*
 * A clickable container element that holds child sub-elements and flips its own Selected flag on
 * presses its children leave unhandled. It draws a ground picked by that flag, then a border, then
 * the children. Each mouse handler first tests the point against the panel's bounds and forwards
 * nothing to SubElements for points outside. Drawing shifts the transform by Location around the
 * children's pass, so children lay out in panel-local coordinates.
 */
using System.Collections.Generic;
using System.Drawing;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Integration.Options;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    [NormalCellContainer("AddSubElement")]
    public class ButtonPanel : SubElement
    {
        public void AddSubElement(SubElement element) { SubElements.Add(element); }

        public SubElementHolder SubElements { get; private set; }

        [NormalCellPrefix("Selected", false)]
        public bool Selected { get; set; }

        public event ElementChanged<ButtonPanel> SelectedChanged;

        [NormalCellPrefix("Ground", null, true)]
        public CellGround Ground { get; private set; }

        [NormalCellPrefix("GroundSelected", null, true)]
        public CellGround GroundSelected { get; private set; }

        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get; private set; }

        private ButtonPanel() : this(new PointF(), new SizeF()) { }

        public ButtonPanel(PointF Location, SizeF Size)
        {
            // Each style object is created before the profile defaults are cloned into it, and
            // Border gets no profile values here.
            SubElements = new SubElementHolder();
            Selected = false;
            Ground = new CellGround();
            GroundSelected = new CellGround();
            Border = new BorderStyle();
            this.Location = Location;
            this.Size = Size;
            DefaultStyleProfile.ButtonPanelGroundNormal.Clone(Ground);
            DefaultStyleProfile.ButtonPanelGroundSelect.Clone(GroundSelected);
            Draw += ButtonPanel_Draw;
            MDown += ButtonPanel_MDown;
            MMove += new MouseHandle(ButtonPanel_MMove);
            MUp += new MouseHandle(ButtonPanel_MUp);
        }

        public ButtonPanel(PointF Location, SizeF Size, params SubElement[] defaultElements) : this(Location, Size)
        {
            SubElements.AddRange(defaultElements);
        }

        private bool ButtonPanel_MUp(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location,Size)))
            {
                // Children receive the panel bounds with a negated origin, while p stays in outer
                // coordinates. For example, a panel at (10,20) of size 100x50 passes
                // (-10,-20,100,50). Any point inside the panel counts as handled, whatever the
                // children return.
                if (!SubElements.MUp(new RectangleF(-Location.X, -Location.Y, Size.Width, Size.Height), p, e)) return true;
                else return true;
            }
            else return false;
        }

        private bool ButtonPanel_MMove(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location, Size)))
            {
                if (!SubElements.MMove(new RectangleF(-Location.X, -Location.Y, Size.Width, Size.Height), p, e)) return true;
                else return true;
            }
            else return false;
        }

        private bool ButtonPanel_MDown(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location,Size)))
            {
                // A press that a child consumes leaves the panel unchanged. Only an unconsumed
                // press inside flips Selected and raises SelectedChanged, so two such presses
                // bring it back to its starting state.
                if(SubElements.MDown(new RectangleF(-Location.X, -Location.Y, Size.Width, Size.Height), p, e)) return true;
                else
                {
                    Selected = !Selected;
                    if (SelectedChanged != null) SelectedChanged(this);
                    return true;
                }
            }
            else return false;
        }

        void ButtonPanel_Draw(object Sender, Graphics g)
        {
            (Selected ? GroundSelected : Ground).Draw(g, Location, Size);
            Border.Draw(g, Location, Size);
            // The stored transform is reloaded after the children are drawn, so the translation
            // does not shift anything drawn after this panel.
            var t = g.Transform.StoreTransform();
            g.Transform.TranslateTransform(Location.X, Location.Y);
            SubElements.Draw(g, new RectangleF(new PointF(), Size));
            g.Transform.ReloadTransform(t);
        }

    }
}
