/*
 * Plays a melody either note by note or as one generated wave while redrawing a console status
 * screen and a scrolling staff. The playing loops advance the bar, note-in-bar and running note
 * indexes and then call UpdateScreen, which reads them back. GetNoteName, GetNoteLength and
 * DrawNote all look up the note at the running index. Each screen routine exists twice: the
 * ExtendedWriter variant is used whenever that writer is set, and otherwise ConsoleWriter must be
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using UseFullFunctions.Console.ConsoleHelper;
using System.Threading;
using System.IO;
using UseFullFunctions.Sounds.WaveGenerator;
using UseFullFunctions.Sounds;
using UseFullFunctions.Console.ExtendedConsole;
using UseFullFunctions.Console.ExtendedConsole.Out;

namespace UseFullFunctions.Console.Sounds
{
    public class Player
    {
        /// <summary>
        /// Set by StopWave and read before each note in PlaySongWave, which clears it at its start;
        /// PlaySong ignores it.
        /// </summary>
        private bool stopSong = false;

        public Play Play;
        public ConsoleWriterAsync ConsoleWriter;
        public EasyWriterAsync ExtendedWriter;

        /// <summary>
        /// Der aktuelle Takt
        /// </summary>
        private int Tact;
        /// <summary>
        /// Die aktuelle Note
        /// </summary>
        private int Note;
        /// <summary>
        /// Die Note der gesamten Melodie, wird auch zur anzeige benutzt
        /// </summary>
        private int NoteIndex;

        /// <summary>
        /// Spielt das aktuelle Lied ab.
        /// </summary>
        public void PlaySong()
        {
            List<Tact> t = Play.Tacts;
            Tact = NoteIndex = Note = 0;

            startTime = Environment.TickCount;
            UpdateScreen();

            for (int i = 0; i < t.Count; i++)
            {
                Tact = i;
                for (int j = 0; j < t[i].Count; j++)
                {
                    Note n = t[i][j];
                    Note = j;

                    // The screen is drawn before the note plays, so it shows the note currently
                    // sounding.
                    UpdateScreen();
                    n.Play(Play.Option);
                    // After the last note NoteIndex equals NoteCount, which makes the final
                    // UpdateScreen show the finished state and blank the note details.
                    NoteIndex++;
                }
            }
            UpdateScreen();
        }

        /// <summary>
        /// Tick count taken when playback starts; the elapsed time on screen is measured from
        /// it.
        /// </summary>
        private int startTime;

        /// <summary>
        /// Erzeugt ein WAV des Liedes, speichert es als Datei und spielt es ab
        /// </summary>
        public void PlaySongWave()
        {
            stopSong = false;

            List<Tact> t = Play.Tacts;
            Tact = NoteIndex = Note = 0;

            Compiling();
            WaveGenerator w = new WaveGenerator(WaveExampleType.NotPredefined);

            // The whole melody is rendered up front while 'Converting ...' is shown. It is written
            // to test.wav in the working directory and also into memory, and the memory copy is
            // what plays.
            w.GenerateFromPlay(Play);
            w.Save("test.wav");
            using (MemoryStream stream = w.Save())
            {
                SoundPlayer sp = new SoundPlayer(stream);
                // SoundPlayer.Play returns at once and plays on its own thread, so the loop below
                // only keeps the screen in step with the sound.
                sp.Play();
                
                startTime = Environment.TickCount;
                UpdateScreen();
                
                int time = 0;

                for (int i = 0; i < t.Count; i++)
                {
                    Tact = i;
                    for (int j = 0; j < t[i].Count; j++)
                    {
                        // Checked once per note, so a stop takes effect at the next note boundary
                        // at the latest.
                        if (stopSong)
                        {
                            sp.Stop();
                            return;
                        }
                        Note n = t[i][j];
                        Note = j;
                        int length = Play.Option.ComputeNoteLength(n.Length);
                        if (n.Triol)
                            length = length * 2 / 3;
                        time += length;
                        UpdateScreen();
                        // Sleeps until the note's absolute end rather than for its length, so
                        // drawing time does not add up over the song. With notes of 500 and 250
                        // ms, the waits end at start+500 and start+750. Math.Max keeps the
                        // argument from going negative when drawing ran late.
                        Thread.Sleep(Math.Max(0, startTime + time - Environment.TickCount));
                        NoteIndex++;
                    }

                }
                UpdateScreen();
            }

        }

        public void StopWave()
        {
            stopSong = true;
        }

        /// <summary>
        /// Zeigt den kompliereungsvorgang an
        /// </summary>
        private void Compiling()
        {
            // The message goes to the top-left corner of whichever writer is active.
            if (ExtendedWriter == null)
            {
                ConsoleWriter.BeginWrite();
    
                ConsoleWriter.SetCursorPos(0, 0);
                ConsoleWriter.Write("Converting ...");
    
                ConsoleWriter.EndWrite();
            }
            else
            {
                ExtendedWriter.BeginWrite();

                ExtendedWriter.SetWriterPos(0, 0);
                ExtendedWriter.Write("Converting ...");
            
                ExtendedWriter.EndWrite();
            }
        }

        /// <summary>
        /// Gibt den Namen der gerade abgespielten note in form 'SortOctave'  oder 'SortOctave, SortOctave, SortOctave ...' zurück.
        /// </summary>
        private string GetNoteName()
        {
            // Valid only while NoteIndex is below NoteCount, since GetNote returns null past the
            // end; UpdateScreen calls it only under that guard. A chord of C and E in octave 4
            // reads 'C 4, E 4'.
            ToneColection c = Play.GetNote(NoteIndex).Tones;
            string ret = "";
            for (int i = 0; i < c.Count; i++)
            {
                Tone t = c[i];
                ret += t.Sort + " " + t.Octave;
                if (i < c.Count - 1)
                    ret += ", ";
            }
            if (ret == "")
                ret = "Pause";
            return ret;
        }

        private string GetNoteLength()
        {
            NoteLength len = Play.GetNote(NoteIndex).Length;
            // Rounds the enum value down to even and prints that member's name. An odd value,
            // which ComputeNoteLength makes one and a half times as long, gets '+1/2' appended, so
            // 9 prints the name of 8 plus '+1/2'.
            string ret = ((NoteLength)(((int)len / 2) * 2)).ToString();
            if ((int)len % 2 == 1)
                ret += "+1/2";
            return ret;
        }

        /// <summary>
        /// Aktualsiert den Bildschirminhalt auf dem Output
        /// </summary>
        private void UpdateScreen()
        {
            if (ExtendedWriter == null)
                UpdateScreenOld();
            else
                UpdateScreenNew();
        }

        private void UpdateScreenNew()
        {
            EasyWriterAsync cw = ExtendedWriter;
            cw.BeginWrite();

            cw.Clear();

            cw.SetWriterPos(0, 0);
            if (NoteIndex < Play.NoteCount)
                cw.Write("Playing Song ...", (ExtendedConsoleColor)ConsoleColor.Green, (ExtendedConsoleColor)ConsoleColor.Black);
            else
                cw.Write("Finish Song ... ", (ExtendedConsoleColor)ConsoleColor.Red, (ExtendedConsoleColor)ConsoleColor.Black);

            cw.SetWriterPos(20, 0);
            cw.Write("Speed: 1Quater=" + Play.Option.QuaterLength + "ms");

            cw.SetWriterPos(50, 0);
            cw.Write(((Environment.TickCount - startTime) / 1000f).ToString("#0.000") + " / " + Play.UsedTime + "s", (ExtendedConsoleColor)ConsoleColor.Yellow, (ExtendedConsoleColor)ConsoleColor.Black);

            cw.SetWriterPos(0, 1);
            cw.Write("Tact: " + Tact);

            cw.SetWriterPos(20, 1);
            cw.Write("Note: " + Note);

            cw.SetWriterPos(40, 1);
            // Shows 0 once the song is finished, because no note exists at that index.
            cw.Write("Frequenz: " + ((NoteIndex < Play.NoteCount ? Play.GetNote(NoteIndex).Frequenz : 0).ToString("#,000.0000").PadLeft(11, ' ')) + "Hz");

            cw.SetWriterPos(0, 2);
            cw.Write(new string(' ', 80));

            if (NoteIndex < Play.NoteCount)
            {
                cw.SetWriterPos(0, 2);
                cw.Write("Länge: " + GetNoteLength());

                cw.SetWriterPos(20, 2);
                cw.Write("Ton: " + GetNoteName());
            }

            for (int i = 0; i < 16; i++)
            {
                cw.SetWriterPos(0, 8 + i);
                cw.Write(new string(' ', cw.Owner.Matrix.Width)); 
            }

            // Five staff lines on rows 10 to 18, two rows apart, so the rows between them hold the
            // spaces.
            for (int i = 0; i < 5; i++)
            {
                cw.SetWriterPos(0, 10 + 2 * i);
                cw.Write(new string('-', cw.Owner.Matrix.Width));
            }

            // Each note gets a 4-column slot at 20+4i, so the current note sits at column 20 with
            // five earlier notes to its left. With a width of 80, i runs from -5 to 14. Slots
            // before the start or after the end get null, which DrawNote skips.
            for (int i = -5; i < cw.Owner.Matrix.Width / 4 - 5; i++)
            {
                DrawNote(Play.GetNote(NoteIndex + i), i == 0, 20 + 4 * i);
                if (Play.LastNote(NoteIndex + i))
                {
                    for (int j = 0; j < 4; j++)
                    {
                        // A bar line two columns right of the bar's last note, drawn on the four
                        // rows between the staff lines.
                        cw.SetWriterPos(22 + 4 * i, 11 + 2 * j);
                        cw.Write("|");
                    }
                }
            }
            cw.EndWrite();
        }

        private void UpdateScreenOld()
        {
            ConsoleWriterAsync cw = ConsoleWriter;
            cw.BeginWrite();

            cw.Clear(0, 0, cw.ConsoleHelper.width, cw.ConsoleHelper.height);

            cw.SetCursorPos(0, 0);
            if (NoteIndex < Play.NoteCount)
                cw.Write("Playing Song ...", ConsoleColor.Green, ConsoleColor.Black);
            else
                cw.Write("Finish Song ... ", ConsoleColor.Red, ConsoleColor.Black);
            
            cw.SetCursorPos(20, 0);
            cw.Write("Speed: 1Quater=" + Play.Option.QuaterLength + "ms");

            cw.SetCursorPos(50, 0);
            cw.Write(((Environment.TickCount - startTime) / 1000f).ToString("#0.000") + " / " + Play.UsedTime + "s", ConsoleColor.Yellow, ConsoleColor.Black);
            
            cw.SetCursorPos(0, 1);
            cw.Write("Tact: " + Tact);
            
            cw.SetCursorPos(20, 1);
            cw.Write("Note: " + Note);
            
            cw.SetCursorPos(40, 1);
            cw.Write("Frequenz: " + ((NoteIndex < Play.NoteCount ? Play.GetNote(NoteIndex).Frequenz : 0).ToString("#,000.0000").PadLeft(11, ' ')) + "Hz");

            cw.SetCursorPos(0, 2);
            cw.Write(new string(' ', 80));

            if (NoteIndex < Play.NoteCount)
            {
                cw.SetCursorPos(0, 2);
                cw.Write("Länge: " + GetNoteLength());

                cw.SetCursorPos(20, 2);
                cw.Write("Ton: " + GetNoteName());
            }

            // Same layout as UpdateScreenNew but fixed to 80 columns and five rows higher: rows 3
            // to 18 are cleared and the staff lines lie on rows 5 to 13.
            for (int i = 0; i < 16; i++)
            {
                cw.SetCursorPos(0, 3 + i);
                cw.Write(new string(' ', 80));
            }

            for (int i = 0; i < 5; i++)
            {
                cw.SetCursorPos(0, 5 + 2 * i);
                cw.Write(new string('-', 80));
            }

            for (int i = -5; i < 14; i++)
            {
                DrawNote(Play.GetNote(NoteIndex + i), i == 0, 20 + 4 * i);
                if (Play.LastNote(NoteIndex + i))
                {
                    for (int j = 0; j < 4; j++)
                    {
                        cw.SetCursorPos(22 + 4 * i, 6 + 2 * j);
                        cw.Write("|");
                    }
                }
            }
            cw.EndWrite();
        }

        /// <summary>
        /// Zeichnet alle Töne einer Note in die Notenzeile des Outputs
        /// </summary>
        /// <param name="n">Die Note</param>
        /// <param name="MainNote">Ob die Note die angezeitge Hauptnote ist (Highlighting)</param>
        /// <param name="offsetLeft">LinkesOffset</param>
        private void DrawNote(Note n, bool MainNote, int offsetLeft)
        {
            // Empty slots are left blank; every tone of a chord is drawn in the same column.
            if (n == null)
                return;
            for (int i = 0; i < n.Tones.Count; i++)
                DrawNote(n.Tones[i], MainNote, offsetLeft);
        }

        private void DrawNote(Tone t, bool MainNote, int offsetLeft)
        {
			if (ExtendedWriter == null)
				DrawNoteOld(t, MainNote, offsetLeft);
			else
				DrawNoteNew(t, MainNote, offsetLeft);
        }

        private void DrawNoteNew(Tone t, bool MainNote, int offsetLeft)
        {
            EasyWriterAsync cw = ExtendedWriter;
            int line;
            bool change;

            GetLine(t, out line, out change);

            // Row 18 is the bottom staff line, so step 0 lands on it and each step moves one row
            // up: G in octave 0 is step 2, row 16, the second line.
            cw.SetWriterPos(offsetLeft, 18 - line);
            // Positions beyond the right or bottom edge are skipped. The tone is a coloured cell
            // showing '#' for a sharp, yellow for the current note.
            if (cw.WriterLeft < cw.Owner.Matrix.Width && cw.WriterTop < cw.Owner.Matrix.Height)
                cw.Write(change ? "#" : " ", (ExtendedConsoleColor)ConsoleColor.Black, (ExtendedConsoleColor)(MainNote ? ConsoleColor.Yellow : ConsoleColor.White));
        }

        private void DrawNoteOld(Tone t, bool MainNote, int offsetLeft)
        {
            ConsoleWriterAsync cw = ConsoleWriter;
            int line;
            bool change;

            GetLine(t, out line, out change);
            
            cw.SetCursorPos(offsetLeft, 13 - line);
            if (cw.WriterLeft < cw.ConsoleHelper.width && cw.WriterTop < cw.ConsoleHelper.height)
                cw.Write(change ? "#" : " ", ConsoleColor.Black, MainNote ? ConsoleColor.Yellow : ConsoleColor.White);
        }

        private void GetLine(Tone t, out int line, out bool change)
        {
            line = 0;
            change = false;
            // Steps are counted from E: C is -2 and D is -1, up to H at 4. Each sharp shares the
            // step of the natural below it and sets change.
            switch (t.Sort)
            {
                case ToneSort.C:
                    line = -2;
                    break;
                case ToneSort.Cis:
                    line = -2;
                    change = true;
                    break;
                case ToneSort.D:
                    line = -1;
                    break;
                case ToneSort.Dis:
                    line = -1;
                    change = true;
                    break;
                case ToneSort.E:
                    line = 0;
                    break;
                case ToneSort.F:
                    line = 1;
                    break;
                case ToneSort.Fis:
                    line = 1;
                    change = true;
                    break;
                case ToneSort.G:
                    line = 2;
                    break;
                case ToneSort.Gis:
                    line = 2;
                    change = true;
                    break;
                case ToneSort.A:
                    line = 3;
                    break;
                case ToneSort.Ais:
                    line = 3;
                    change = true;
                    break;
                case ToneSort.H:
                    line = 4;
                    break;
            }

            // Each octave adds seven steps, so A in octave 1 is 3 + 7 = 10.
            line += 7 * t.Octave;
        }

    }
}
