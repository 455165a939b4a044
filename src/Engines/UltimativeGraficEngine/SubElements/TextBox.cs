using System;
using System.Collections.Generic;
using System.Linq;

using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;
using RectangleF = System.Drawing.RectangleF;
using Color = System.Drawing.Color;

using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using U = UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;

using UseFullFunctions.Maths.Vector;

using UseFullFunctions.Engines.UltimativeGraficEngine.Keyboard;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// SubElement um editierbaren Text zu ermöglichen!
    /// </summary>
    public class TextBox : SubElement
    {
        internal TextBox()
            : this("", new PointF(), new SizeF(), null)
        {
        }
        bool editMode = false;
        bool autoremove = false;
        /// <summary>
        /// Standard Ctor des SubElements
        /// </summary>
        /// <param name="Text">Der eigentliche Text der Box</param>
        /// <param name="Location">Die Position innerhalb des Container</param>
        /// <param name="Size">Die MaximalGröße des Elements</param>
        public TextBox(string Text, PointF Location, SizeF Size, Cell Owner)
        {
            this.Location = Location;
            this.Size = Size;
            this._Text = Text;

            Font = FontStyle.GenericSansSerif(12, Color.Black);
            Ground = new CellGround();
            GroundEdit = new CellGround();
            Border = new BorderStyle();
            Offset = new PointF(5, 5);
            KeyCatcher = new KeyCatcher();
            this.Owner = Owner;
            editMode = false;
            EditChar = '_';
            EditDelay = 640;
            SupportedChars = "";
            EmptyText = "";
            IgnoreChars = "\b";
            MaskChars = false;
            // The eye image is static, so it is created once and shared by all text boxes.
            if (ShowPassword == null)
                ShowPassword = MainGraphic.Manager.CreateImage(UseFullFunctions.Properties.Resources.eye);


            KeyCatcher.KDown += new KeyUpDownHandle(KeyCatcher_KDown);
            KeyCatcher.KPress += new KeyPressHandle(KeyCatcher_KPress);
            Draw += new DrawingHandle(TextBox_Draw);
            MDown += new MouseHandle(TextBox_MDown);
            MMove += new MouseHandle(TextBox_MMove);
            MUp += new MouseHandle(TextBox_MUp);
            // The style objects must exist before the defaults are cloned into them, because the
            // properties have private setters.
            DefaultStyleProfile.TextEditGroundNormal.Clone(Ground);
            DefaultStyleProfile.TextEditGroundEdit.Clone(GroundEdit);
            DefaultStyleProfile.TextEditBorder.Clone(Border);
            DefaultStyleProfile.TextEditFont.Clone(Font);
        }

        public TextBox(string Text, PointF Location, SizeF Size, Cell Owner, CheckValidChar checkValidChar)
            : this(Text, Location, Size, Owner)
        {
            CheckValidChar += checkValidChar;
        }

        bool TextBox_MUp(Vector2 p, MouseEvents e)
        {
            if (!ShowPasswordChars) return false;
            ShowPasswordChars = false;
            return true;
        }

        bool TextBox_MMove(Vector2 p, MouseEvents e)
        {
            // The eye hit area is the square of side Size.Height where the eye is drawn, left of the
            // quarter-height inset at the right end of the box.
            if (MaskChars&& ExtraFunctions.Inner(p, new RectangleF(Location.X + Size.Width - Size.Height / 4 - Size.Height, Location.Y, Size.Height, Size.Height)))
            {
                ShowEye=true;
                return true;
            }
            ShowEye = false;
            return ExtraFunctions.Inner(p, new RectangleF(Location.X, Location.Y, Size.Width, Size.Height));
        }
        bool TextBox_MDown(Vector2 p, MouseEvents e)
        {
            // Any click anywhere turns edit mode on inside the box and off outside it. Only a click
            // inside is consumed, so elements after this box still get the others.
            EditMode = ExtraFunctions.Inner(p, new RectangleF(Location.X, Location.Y, Size.Width, Size.Height));
            if (MaskChars && ExtraFunctions.Inner(p, new RectangleF(Location.X + Size.Width - Size.Height / 4 - Size.Height, Location.Y, Size.Height, Size.Height)))
            {
                ShowPasswordChars = true;
            }
            return EditMode;
        }
        void TextBox_Draw(object Sender, Graphics g)
        {
            if (EditMode)
                GroundEdit.Draw(g, Location, Size);
            else
                Ground.Draw(g, Location, Size);
            Border.Draw(g, Location, Size);
            // Text is inset by a quarter of the height. Example: height 20 gives a 5 px inset, and
            // the eye square takes another 20 px when it shows.
            Vector2 offset = new Vector2(Size.Height / 4, 0);
            float maxx = Size.Width - offset.X;
            if (MaskChars&&(ShowEye||ShowPasswordChars))
                maxx -= Size.Height;
            g.Clip.AppendClip(new RectangleF(Location.X, Location.Y, maxx, Size.Height));
            if (MaskChars && !ShowPasswordChars)
            {
                // Masked text draws one dot per character, each a font height wide, so the cursor
                // below uses length times font height as its width.
                using (var b = MainGraphic.Manager.CreateBrush(Font.Color))
                    for (int i = 0; i < _Text.Length; i++)
                        g.FillEllipse(b, new Vector2(Location.X + offset.X + Font.Font.Height * (i + 0.5f), Location.Y + Size.Height/2), Font.Font.Height / 3f, Font.Font.Height / 3f);
            }
            else
                Font.Draw(g, _Text, (PointF)((Vector2)Location + offset), (SizeF)((Vector2)Size - offset));
            // The cursor shows during every other EditDelay window. Example: at 640 ms it is
            // visible for 640 ms, then hidden for 640 ms. A delay of 0 would throw here.
            if (EditMode && Environment.TickCount / EditDelay % 2 == 0)
            {
                var si = !MaskChars||ShowPasswordChars ? g.MeasureString(_Text, Font.Font) : new Vector2(_Text.Length*Font.Font.Height,Font.Font.Height);
                using (var p = MainGraphic.Manager.CreatePen(Font.Color, 1))
                    g.DrawLine(p, (Vector2)(Location + new SizeF(si.X + offset.X, (Size.Height - si.Y) / 2)),
                               (Vector2)(Location + new SizeF(si.X + offset.X, (Size.Height + si.Y) / 2)));
            }
            g.Clip.RemoveClip();
            if (MaskChars&&(ShowEye||ShowPasswordChars))
            {
                ExtraFunctions.Draw(ShowPassword, g, new RectangleF(Location.X+maxx, Location.Y, Size.Height, Size.Height), DrawImageOptionss.Fill);
            }
        }
        bool KeyCatcher_KPress(char key)
        {
            if (!EditMode)
                return false;

            // A CheckValidChar handler replaces all built-in checks; the MaxLength check right
            // after still applies in both cases.
            bool valid = false;
            if (CheckValidChar != null)
                valid = CheckValidChar(this, _Text, key);
            else
                valid = (MaxLength==0 || MaxLength > _Text.Length)
                        && (string.IsNullOrEmpty(SupportedChars) || SupportedChars.Contains(key))
                        && (string.IsNullOrEmpty(IgnoreChars) || !IgnoreChars.Contains(key));
            // A rejected key still returns true, so it is consumed and not passed on.
            if (!valid)
                return true;

            if (MaxLength != 0 && MaxLength <= _Text.Length)
                return true;

            // Control characters are not consumed, so Enter and Back go to KDown.
            if (key < ' ')
                return false;


            _Text += key;
            if (TextChanged != null)
                TextChanged(this);
            return true;
        }
        bool KeyCatcher_KDown(Keys key)
        {
            if (!EditMode)
                return false;
            if (key == Keys.Enter)
            {
                if (!Multiline)
                {
                    EditMode = false;
                    return true;
                }
                if (MaxLength != 0 && MaxLength < _Text.Length + Environment.NewLine.Length)
                    return true;

                // The newline is added only where all of its characters fit within MaxLength.
                _Text += Environment.NewLine;
                if (TextChanged != null)
                    TextChanged(this);
                return true;
            }
            if (key == Keys.Back)
            {
                if (_Text.Length == 0)
                    return true;
                _Text = _Text.Remove(_Text.Length - (_Text.EndsWith(Environment.NewLine, StringComparison.Ordinal) ? Environment.NewLine.Length : 1));
                if (TextChanged != null)
                    TextChanged(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// While not editing, an empty text reads as the EmptyText placeholder, so the placeholder
        /// is drawn without being stored.
        /// </summary>
        string _Text
        {
            get
            {
                var r = TextPin==null?Text: StaticRessources.Strings.GetEntry(TextPin).Data;
                if (EditMode || !string.IsNullOrEmpty(r)) return r;
                r = EmptyTextPin == null ? EmptyText : StaticRessources.Strings.GetEntry(EmptyTextPin).Data;
                return r;
            }
            set
            {
                // Writing updates Text and also the shared string entry when TextPin is set;
                // raising Version lets other readers of the slot see the change.
                Text = value;
                if (TextPin != null)
                {
                    var s = StaticRessources.Strings.GetEntry(TextPin);
                    s.Data = value;
                    s.Version += 1;
                }
            }
        }
        /// <summary>
        /// Der aktuelle Text
        /// </summary>
        [NormalCellPrefix("Text", "")]
        public string Text { get; set; }

        /// <summary>
        /// Ein String im Slot, falls angegeben, 
        /// wird der String im Slot verwendet, 
        /// falls nicht, wird ganz normal <see cref="Text"/> verwendet.
        /// </summary>
        [NormalCellPrefix("TextPin", null)]
        public SmartPin TextPin { get; set; }

        [NormalCellPrefix("EmptyText", "")]
        public string EmptyText { get; set; }
        /// <summary>
        /// Ein String im Slot, falls angegeben, 
        /// wird der String im Slot verwendet, 
        /// falls nicht, wird ganz normal <see cref="EmptyText"/> verwendet.
        /// </summary>
        [NormalCellPrefix("EmptyTextPin", null)]
        public SmartPin EmptyTextPin { get; set; }
        /// <summary>
        /// Gibt an, ob die Box mehrzeilig ist. Durch EnterDrücken kann bei <see cref="Multiline"/> = true 
        /// eine neue Zeile eingefügt werden.
        /// </summary>
        [NormalCellPrefix("Multiline", false)]
        public bool Multiline { get; set; }
        /// <summary>
        /// Festlegung der maximalen Länge des Textes in der Box, 
        /// 0 entspricht keiner Beschränkung
        /// </summary>
        [NormalCellPrefix("MaxLength", 0)]
        public int MaxLength { get; set; }
        /// <summary>
        /// Bestimmt den Inneren Bereich, wenn die Box nicht aktiv ist
        /// </summary>
        [NormalCellPrefix("Ground", null, true)]
        public CellGround Ground { get; private set; }
        /// <summary>
        /// Bestimmt den Inneren Bereich, wenn die Box aktiv ist
        /// </summary>
        [NormalCellPrefix("GroundEdit", null, true)]
        public CellGround GroundEdit { get; private set; }
        /// <summary>
        /// Bestimmt den Border
        /// </summary>
        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get; private set; }
        /// <summary>
        /// Bestimmt die Schriftart
        /// </summary>
        [NormalCellPrefix("Font", null, true)]
        public FontStyle Font { get; private set; }
        public PointF Offset { get; set; }
        /// <summary>
        /// Stellt den KeyCatcher (nur wenn <see cref="EditMode"/> = true) zur Verfühgung 
        /// zur Verfühgung, damit man nicht eine neue Klasse verwalten muss
        /// </summary>
        public KeyCatcher KeyCatcher { get; private set; }
        /// <summary>
        /// Verweist auf den Besitzer
        /// </summary>
        [NormalCellOwnerField]
        public Cell Owner { get; internal set; }
        public bool EditMode
        {
            get { return editMode; }
            set
            {
                // A catcher that is not registered when the mode changes is set to autoremove;
                // from then on it is added and removed instead of only being moved top or bottom.
                if (!MainGraphic.Active.KeyManagment.Primary.Contains(KeyCatcher))
                    autoremove = true;
                if (editMode = value)
                    if (autoremove)
                        MainGraphic.Active.KeyManagment.Primary.Add(KeyCatcher, KeyCatcher.Token);
                    else
                        MainGraphic.Active.KeyManagment.Primary.MoveTop(KeyCatcher);
                else
                    if (autoremove)
                        MainGraphic.Active.KeyManagment.Primary.Remove(KeyCatcher);
                    else
                        MainGraphic.Active.KeyManagment.Primary.MoveBottom(KeyCatcher);
                 

            }
        }
        [NormalCellPrefix("EditChar", '_')]
        public char EditChar { get; set; }
        /// <summary>
        /// Delay der Blinkens des EditChars
        /// </summary>
        [NormalCellPrefix("EditDelay", 40*16)]
        public int EditDelay { get; set; }
        [NormalCellPrefix("SupportedChars", "")]
        public string SupportedChars { get; set; }
        [NormalCellPrefix("IgnoreChars", "\b")]
        public string IgnoreChars { get; set; }
        /// <summary>
        /// Event um zu entscheiden ob der eingegebene Text gültig ist, 
        /// also ob der Buchstabe gültig ist
        /// </summary>
        public event CheckValidChar CheckValidChar;
        /// <summary>
        /// Gibt an ob die Box zu einer Passworteingabebox wird
        /// </summary>
        [NormalCellPrefix("MaskChars", false)]
        public bool MaskChars { get; set; }
        /// <summary>
        /// Gibt an ob das Auge angezeigt wird
        /// </summary>
        public bool ShowEye { get; private set; }
        /// <summary>
        /// Gibt an ob die Passwortchars angezeigt wird
        /// </summary>
        public bool ShowPasswordChars { get; private set; }
        /// <summary>
        /// Das PasswortImage
        /// </summary>
        public static Image ShowPassword { get; private set; }
        /// <summary>
        /// Das Event, falls sich der Text 
        /// geändert hat
        /// </summary>
        public event ElementChanged<TextBox> TextChanged;
    }

}
