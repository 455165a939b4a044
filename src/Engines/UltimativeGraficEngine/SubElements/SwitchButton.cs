/*
 * A two-state slide switch whose state lives only in the bar's Offset along the horizontal or
 * vertical axis. A press inside claims the active cell's ActiveSubElement and records the current
 * state. Moves then drag the bar with the pointer while that claim holds. Release drops the claim,
 * sets the opposite of the recorded state and raises Changed. Selected is computed from Offset
 * when read and snaps Offset to an end position when written.
 */
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Maths.Vector;
using System.Drawing;
using UseFullFunctions.Integration.Options;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    public class SwitchButton : SubElement
    {
        internal SwitchButton() : this(new PointF(), new SizeF())
        {
            
        }

        public SwitchButton(PointF Location, SizeF Size)
        {
            this.Location = Location;
            this.Size = Size;
            Ground = new CellGround();
            DefaultStyleProfile.SwitchButtonGround.Clone(Ground);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            SwipeStyle = new SwipeStyle();
            DefaultStyleProfile.SwitchButtonSwipeStyle.Clone(SwipeStyle);
            Draw += new DrawingHandle(Button_Draw);
            MDown += new MouseHandle(Button_MDown);
            MMove += new MouseHandle(SwitchButton_MMove);
            MUp += new MouseHandle(SwitchButton_MUp);
        }

        /// <summary>
        /// Unlike the first constructor, Ground is cloned from the toggle button's selected
        /// profile, SwipeStyle keeps a fresh instance without profile values, and the given handler
        /// is subscribed to Changed.
        /// </summary>
        public SwitchButton(PointF Location, SizeF Size, ElementChanged<SwitchButton> Clicked)
        {
            this.Location = Location;
            this.Size = Size;
            Ground = new CellGround();
            DefaultStyleProfile.ToogleButtonGroundSelect.Clone(Ground);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            SwipeStyle = new SwipeStyle();
            Draw += new DrawingHandle(Button_Draw);
            MDown += new MouseHandle(Button_MDown);
            MMove += new MouseHandle(SwitchButton_MMove);
            MUp += new MouseHandle(SwitchButton_MUp);
            this.Changed += Clicked;
        }

        private bool SwitchButton_MUp(Vector2 p, MouseEvents e)
        {
            // Release ignores the pointer position and acts only when this switch holds the claim
            // made by the press, so releasing outside the bounds still completes the switch.
            if (MainGraphic.Active.ActiveCell == null) return false;
            else if (MainGraphic.Active.ActiveCell.ActiveSubElement == this)
            {
                MainGraphic.Active.ActiveCell.ActiveSubElement = null;
                // Release flips the state the press found, after a click or a drag across, and the
                // setter then snaps Offset back to one of its two end positions.
                Selected = !pressSelected;
                if (Changed != null) Changed(this);
                return true;
            }
            else return false;
        }

        private bool SwitchButton_MMove(Vector2 p, MouseEvents e)
        {
            // Moves count only while the pointer is inside and this switch holds the press claim.
            // Offset then tracks the pointer minus one bar width, the same formula the press uses.
            if (ExtraFunctions.Inner(p, new RectangleF(Location, Size)) && MainGraphic.Active.ActiveCell != null && MainGraphic.Active.ActiveCell.ActiveSubElement == this)
            {
                if (SwipeStyle.Vertical)
                {
                    Offset = p.Y - Location.Y - SwipeStyle.Bar.Width;
                    return true;
                }
                else
                {
                    Offset = p.X - Location.X - SwipeStyle.Bar.Width;
                    return true;
                }
            }
            else return false;
        }

        private bool Button_MDown(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location,Size)))
            {
                // A press expects MainGraphic.Active.ActiveCell to be set. The state is recorded
                // before Offset moves, because the new Offset may already read as the other state,
                // and the release flips this recorded value.
                MainGraphic.Active.ActiveCell.ActiveSubElement = this;
                pressSelected = Selected;
                if (SwipeStyle.Vertical)
                {
                    Offset = p.Y - Location.Y - SwipeStyle.Bar.Width;
                    return true;
                }
                else
                {
                    Offset = p.X - Location.X - SwipeStyle.Bar.Width;
                    return true;
                }

            }
            else return false;
        }

        /// <summary>
        /// Offset is the bar's distance from the start of the track, and its initial 0 is the
        /// position the Selected setter uses for true.
        /// </summary>
        private float Offset = 0;
        private bool pressSelected;

        void Button_Draw(object Sender, Graphics g)
        {
            Ground.Draw(g, Location, Size);
            Border.Draw(g, Location, Size);
            SwipeStyle.Draw(g, Location, Size, Offset);
            
        }

        [NormalCellPrefix("Ground", null, true)]
        public CellGround Ground { get; private set; }

        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get; private set; }

        [NormalCellPrefix("Selected", false)]
        public bool Selected
        {
            get
            {
                // Take a 100-wide horizontal track with a 10-wide bar: Selected reads true for any
                // Offset below 40. A press at Location.X+30 gives Offset 20, which reads as true.
                return Offset < (SwipeStyle.Vertical ? Size.Height : Size.Width)/2-SwipeStyle.Bar.Width;
            }
            set
            {
                // True puts the bar at 0 and false at the track length minus two bar widths, which
                // is 80 in the same example.
                Offset = value ? 0 : (SwipeStyle.Vertical ? Size.Height : Size.Width) - 2 * SwipeStyle.Bar.Width;
            }
        }

        [NormalCellPrefix("SwipeStyle", null, true)]
        public SwipeStyle SwipeStyle { get; private set; }

        public event ElementChanged<SwitchButton> Changed;

    }
}
