/*
 * Result for one character from MeasureCharInfo: the character, its index, its width, the running
 * width and its line.
 */
using System;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public class TextInfo
    {
        public char Text { get; set; }
        public int Index { get; set; }
        public float Width { get; set; }
        public float TotalWidth { get; set; }

        public int Line { get; set; }
    }
}
