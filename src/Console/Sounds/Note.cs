/*
 * A note of a melody: its length, whether it belongs to a triplet, and the tones sounding together
 * (none for a pause). Its Fill is its share of a 4/4 bar, the same share ComputeNoteLength gives in
 * ms of four quarters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UseFullFunctions.Console.Sounds
{
    /// <summary>
    /// Die Notenlänge. Gerade Werte sind benannt, ein ungerader Wert ist die punktierte Länge
    /// darunter: Quarter + 1 dauert eineinhalb Viertel.
    /// </summary>
    public enum NoteLength
    {
        SixtyFourth = 0,
        ThirtySecond = 2,
        Sixteenth = 4,
        Eighth = 6,
        Quarter = 8,
        Half = 10,
        Whole = 12
    }

    public class Note
    {
        public NoteLength Length;
        /// <summary>
        /// Ob die Note zu einer Triole gehört (2/3 ihrer Länge)
        /// </summary>
        public bool Triol;
        /// <summary>
        /// Die gleichzeitig klingenden Töne, leer für eine Pause
        /// </summary>
        public ToneColection Tones;

        public Note(NoteLength Length, params Tone[] Tones)
        {
            this.Length = Length;
            this.Tones = new ToneColection(Tones);
        }

        /// <summary>
        /// Die Frequenz des ersten Tones, 0 für eine Pause
        /// </summary>
        public double Frequenz
        {
            get { return Tones.Count == 0 ? 0 : Tones[0].Frequenz; }
        }

        /// <summary>
        /// Gibt den Anteil der Note an einem 4/4-Takt zurück
        /// </summary>
        public float Fill()
        {
            // Whole is 1 and every two enum steps below halve it; an odd value adds half.
            float fill = (float)Math.Pow(2, (int)Length / 2 - 6);
            if ((int)Length % 2 == 1)
                fill += fill / 2;
            if (Triol)
                fill = fill * 2 / 3;
            return fill;
        }

        /// <summary>
        /// Spielt alle Töne der Note und kehrt erst nach ihrer Dauer zurück
        /// </summary>
        /// <param name="Option">Die Optionen für die Wiedergabe</param>
        public void Play(PlayOption Option)
        {
            int length = Option.ComputeNoteLength(Length);
            if (Triol)
                length = length * 2 / 3;
            int end = Environment.TickCount + length;
            // The tones of a chord beep side by side; the wait covers the note's full length even
            // where Beep returns at once.
            for (int i = 0; i < Tones.Count; i++)
            {
                Tone t = Tones[i];
                Task.Run(() => System.Console.Beep((int)t.Frequenz, length));
            }
            Thread.Sleep(Math.Max(0, end - Environment.TickCount));
        }
    }
}
