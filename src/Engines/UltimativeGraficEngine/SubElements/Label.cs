using System;

using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;
using Color = System.Drawing.Color;

using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;

using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;





namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// Label zum setzen von Beschriftungen in SubGraphics
    /// </summary>
    public class Label : SubElement
    {
        /// <summary>
        /// Internal Ctor für das autom. Laden
        /// </summary>
        internal Label()
            : this("", new PointF(), new SizeF())
        {
        }
        /// <summary>
        /// Standard Ctor
        /// </summary>
        /// <param name="Text">Die Beschriftung</param>
        /// <param name="Location">Die Position des Labels innerhalb des Bereiches</param>
        /// <param name="Size">Es werden maximal ausgehend von der Location die Größe ausgefüllt</param>
        public Label(string Text,PointF Location,SizeF Size)
            : base()
        {
            this.Text = Text;
            this.Location = Location;
            this.Size = Size;

            // Font is created with placeholder values and then overwritten by cloning the default
            // label font into it. The property has a private setter, so the instance must exist
            // before the clone.
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.LabelFont.Clone(Font);
            Draw += new DrawingHandle(Label_Draw);
            // Labels draw without their own clip rectangle and use the whole port as the clip
            // instead.
            EnableClip = false;

        }

        void Label_Draw(object Sender, Graphics g)
        {
            // When TextPin is set, the shared string entry wins over Text on every draw, so
            // changes to the entry show up at once.
            Font.Draw(g,TextPin==null?Text:StaticRessources.Strings.GetEntry(TextPin).Data , Location, Size);
        }
        /// <summary>
        /// Die Beschriftung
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
        /// <summary>
        /// Bestimmt das Aussehen der Beschriftung.
        /// </summary>
        [NormalCellPrefix("Font", null, true)]
        public FontStyle Font { get; private set; }
    }
}
