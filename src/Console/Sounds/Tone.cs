/*
 * A tone: its sort within the octave and the octave, counted from the octave of middle C (0), where
 * A is 440 Hz. ToneColection holds the tones a note plays together.
 */
using System;

namespace UseFullFunctions.Console.Sounds
{
    /// <summary>
    /// Die Töne einer Oktave in Halbtonschritten
    /// </summary>
    public enum ToneSort
    {
        C, Cis, D, Dis, E, F, Fis, G, Gis, A, Ais, H
    }

    public class Tone
    {
        public ToneSort Sort;
        public int Octave;

        public Tone(ToneSort Sort, int Octave)
        {
            this.Sort = Sort;
            this.Octave = Octave;
        }

        /// <summary>
        /// Die Frequenz des Tones in Hz
        /// </summary>
        public double Frequenz
        {
            // Each semitone multiplies by the twelfth root of 2, counted from A in octave 0.
            get { return 440 * Math.Pow(2, (Octave * 12 + (int)Sort - (int)ToneSort.A) / 12.0); }
        }
    }

    public class ToneColection
    {
        private Tone[] basic;

        public ToneColection(Tone[] Tones)
        {
            basic = Tones;
        }

        public int Count
        {
            get { return basic.Length; }
        }

        public Tone this[int index]
        {
            get { return basic[index]; }
        }
    }
}
