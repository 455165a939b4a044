/*
 * Two clickable button elements. ToogleButton flips Selected on each press inside its bounds,
 * raises Clicked, and draws the ground matching its state under a border and its caption.
 * ChoiseButton splits its width into equal segments, one per entry of Text or TextPin, whichever
 * list is longer. It selects the segment under the pointer on press and on each move while it
 * holds the active cell's ActiveSubElement, and release drops that claim. Its nested setters fill
 * both lists from option keys whose names start with Text or TextPin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Maths.Vector;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Integration.Options;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    public class ToogleButton : SubElement
    {
        internal ToogleButton() : this("", new PointF(), new SizeF())
        {
            
        }

        public ToogleButton(string Text,PointF Location,SizeF Size)
        {
            this.Text = Text;
            this.Location = Location;
            this.Size = Size;
            GroundS = new CellGround();
            GroundUS = new CellGround();
            DefaultStyleProfile.ToogleButtonGroundSelect.Clone(GroundS);
            DefaultStyleProfile.ToogleButtonGroundUnselect.Clone(GroundUS);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            // This FontStyle only serves as the target that receives the ButtonFont profile
            // through the Clone call that follows.
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.ButtonFont.Clone(Font);
            Draw += new DrawingHandle(Button_Draw);
            MDown += new MouseHandle(Button_MDown);
        }

        /// <summary>
        /// Same setup as the other constructor, with the given handler subscribed to Clicked.
        /// </summary>
        public ToogleButton(string Text, PointF Location, SizeF Size, ElementChanged<ToogleButton> Clicked)
        {
            this.Text = Text;
            this.Location = Location;
            this.Size = Size;
            GroundS = new CellGround();
            GroundUS = new CellGround();
            DefaultStyleProfile.ToogleButtonGroundSelect.Clone(GroundS);
            DefaultStyleProfile.ToogleButtonGroundUnselect.Clone(GroundUS);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.ButtonFont.Clone(Font);
            Draw += new DrawingHandle(Button_Draw);
            MDown += new MouseHandle(Button_MDown);
            this.Clicked += Clicked;
        }

        

        private bool Button_MDown(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location,Size)))
            {
                // Every press inside flips the state, and Clicked fires after the new value is
                // set, so handlers read the toggled state.
                Selected = !Selected;
                if (Clicked != null) Clicked(this);
                return true;
            }
            else return false;
        }

        void Button_Draw(object Sender, Graphics g)
        {
            (Selected?GroundS:GroundUS).Draw(g, Location, Size);
            Border.Draw(g, Location, Size);
            // A set TextPin takes precedence over Text, and the pin is resolved through the static
            // string table on every draw.
            Font.Draw(g, TextPin == null ? Text : StaticRessources.Strings.GetEntry(TextPin).Data, Location, Size);
        }

        [NormalCellPrefix("Text","")]
        public string Text { get; set; }

        [NormalCellPrefix("TextPin", null)]
        public SmartPin TextPin { get; set; }

        [NormalCellPrefix("GroundS", null, true)]
        public CellGround GroundS { get; private set; }

        [NormalCellPrefix("GroundUS", null, true)]
        public CellGround GroundUS { get; private set; }

        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get; private set; }

        [NormalCellPrefix("Font", null, true)]
        public FontStyle Font { get; set; }

        [NormalCellPrefix("Selected", false)]
        public bool Selected { get; set; }

        public event ElementChanged<ToogleButton> Clicked;

    }

    public class ChoiseButton : SubElement
    {
        internal ChoiseButton() : this(new string[0], new PointF(), new SizeF())
        {
            
        }

        public ChoiseButton(IEnumerable<string> Text, PointF Location, SizeF Size)
        {
            // Text is copied into a new list, so later changes to the passed sequence do not reach
            // the button. TextPin starts empty, so captions come from Text until pins are added.
            this.Text = Text.ToList();
            this.TextPin = new List<SmartPin>();
            this.Location = Location;
            this.Size = Size;
            GroundS = new CellGround();
            GroundUS = new CellGround();
            DefaultStyleProfile.ToogleButtonGroundSelect.Clone(GroundS);
            DefaultStyleProfile.ToogleButtonGroundUnselect.Clone(GroundUS);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.ButtonFont.Clone(Font);
            Draw += new DrawingHandle(Button_Draw);
            MDown += new MouseHandle(Button_MDown);
            MMove += new MouseHandle(ChoiseButton_MMove);
            MUp += new MouseHandle(ChoiseButton_MUp);
        }

        public ChoiseButton(IEnumerable<string> Text, PointF Location, SizeF Size, ElementChanged<ChoiseButton> Clicked)
        {
            this.Text = Text.ToList();
            this.TextPin = new List<SmartPin>();
            this.Location = Location;
            this.Size = Size;
            GroundS = new CellGround();
            GroundUS = new CellGround();
            DefaultStyleProfile.ToogleButtonGroundSelect.Clone(GroundS);
            DefaultStyleProfile.ToogleButtonGroundUnselect.Clone(GroundUS);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.ButtonFont.Clone(Font);
            Draw += new DrawingHandle(Button_Draw);
            MDown += new MouseHandle(Button_MDown);
            this.Clicked += Clicked;
            MMove += new MouseHandle(ChoiseButton_MMove);
            MUp += new MouseHandle(ChoiseButton_MUp);
        }

        private bool ChoiseButton_MUp(Vector2 p, MouseEvents e)
        {
            if (MainGraphic.Active.ActiveCell == null) return false;
            // Release ignores the pointer position and only drops this button's claim, because the
            // selection was already set by the press and the moves.
            if (MainGraphic.Active.ActiveCell.ActiveSubElement == this)
            {
                MainGraphic.Active.ActiveCell.ActiveSubElement = null;
                return true;
            }
            else return false;
        }

        private bool ChoiseButton_MMove(Vector2 p, MouseEvents e)
        {
            if (MainGraphic.Active.ActiveCell == null) return false;
            // Moves carry no bounds test, so once a press has claimed this button, dragging
            // outside still changes the selection.
            if (MainGraphic.Active.ActiveCell.ActiveSubElement == this)
            {
                MainGraphic.Active.ActiveCell.ActiveSubElement = this;
                // Width 120 with three entries gives d = 40. A pointer at Location.X+95 gives
                // 2.375, truncated to 2. A pointer at Location.X+130 gives 3, which the next line
                // clamps to 2, and points left of the button end at 0.
                float d = Size.Width / Math.Max(Text.Count, TextPin.Count);
                int i = (int)((p.X - Location.X) / d);
                if (i >= Math.Max(Text.Count, TextPin.Count)) i = Math.Max(Text.Count, TextPin.Count) - 1;
                if (i < 0) i = 0;
                SelectedIndex = i;
                // Clicked is raised on every move, even when SelectedIndex stays the same.
                if (Clicked != null) Clicked(this);
                return true;
            }
            else return false;
        }

        private bool Button_MDown(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location,Size)))
            {
                MainGraphic.Active.ActiveCell.ActiveSubElement = this;
                // Truncating the quotient picks the segment. For example, width 90 with three
                // entries gives d = 30, and a press 45 pixels in gives index 1.
                float d = Size.Width / Math.Max(Text.Count, TextPin.Count);
                float x = (p.X-Location.X)/d;
                SelectedIndex = (int)x;
                if (Clicked != null) Clicked(this);
                return true;
            }
            else return false;
        }

        void Button_Draw(object Sender, Graphics g)
        {
            var texts = Text.ToArray();
            var pins = TextPin.ToArray();
            // The longer list sets the segment count, so with both lists empty the loop draws
            // nothing and only the border appears.
            var max = Math.Max(texts.Length, pins.Length);
            var len = Size.Width / (max);
            for (int i = 0; i < max; i++)
            {
                (i == SelectedIndex ? GroundS : GroundUS).Draw(g, Location+new SizeF(len*i,0), new SizeF(len,Size.Height));
                // The pin is used whenever i is below the pin count, and Text supplies the caption
                // past that point. Text always has index i there because the longer list fixes
                // max.
                Font.Draw(g, pins.Length<=i?texts[i]:StaticRessources.Strings.GetEntry(pins[i]).Data, Location+new SizeF(len * i, 0), new SizeF(len, Size.Height));
            }
            // The border is drawn last so it sits over all segments.
            Border.Draw(g, Location, Size);
        }

        [NormalCellPrefix("SelectedIndex", 0)]
        public int SelectedIndex { get; set; }

        [NormalCellPrefix("Text", null,true)]
        [NormalCellSetter(typeof(TextSetter))]
        public List<string> Text { get; private set; }


        public class TextSetter : NormalCellSetter
        {
            /// <summary>
            /// The second test is needed because names starting with TextPin also start with Text.
            /// Without it, pin keys would be read as plain caption strings.
            /// </summary>
            static Predicate<UseFullFunctions.Integration.Options.OptionsStreamPart> cp = (osp) => (osp as OptionsKey).Name.StartsWith("Text") &&
                                        !(osp as OptionsKey).Name.StartsWith("TextPin");
            public override object SetData(string prefix, OptionsSearchCollection group, object data)
            {
                List<string> texts = (List<string>)data;
                // Matching keys are appended to the list passed in, in the order the filter
                // returns them, so that order becomes the segment order.
                var subGroup = group.GetSearch().Filter(cp, true);
                for (int i = 0; i < subGroup.Count; i++)
                    texts.Add((subGroup[i] as OptionsKey).GetString());
                return texts;
            }
        }


        [NormalCellPrefix("TextPin", null, true)]
        [NormalCellSetter(typeof(TextPinSetter))]
        public List<SmartPin> TextPin { get; private set; }


        public class TextPinSetter : NormalCellSetter
        {
            static Predicate<OptionsStreamPart> cp = (osp) => (osp as OptionsKey).Name.StartsWith("TextPin");
            public override object SetData(string prefix, OptionsSearchCollection group, object data)
            {
                List<SmartPin> smartPins = (List<SmartPin>)data;
                var subGroup = group.GetSearch().Filter(cp, true);
                for (int i = 0; i < subGroup.Count; i++)
                    smartPins.Add(NormalCellLoader.CreateSmartPin(subGroup[i] as OptionsKey));
                return smartPins;
            }
        }


        [NormalCellPrefix("GroundS", null, true)]
        public CellGround GroundS { get; private set; }

        [NormalCellPrefix("GroundUS", null, true)]
        public CellGround GroundUS { get; private set; }

        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get; private set; }

        [NormalCellPrefix("Font", null, true)]
        public FontStyle Font { get; set; }

        public event ElementChanged<ChoiseButton> Clicked;

    }
}
