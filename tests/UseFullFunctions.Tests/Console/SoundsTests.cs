/*
 * Checks the music model and its players against one fixed melody of 15 notes in four bars, 16
 * quarters long, so at 30 ms a quarter it lasts 480 ms. Melody builds it from the short N, T and
 * Bar helpers, and Ms gives the length each note should have. The tests compare that length with
 * Fill, with the measured play time, with the text the players draw and with the WAV file that
 * PlaySongWave writes. Row and Elapsed read the drawn screen back, and Goertzel measures how
 * strongly one frequency sounds in a stretch of samples.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UseFullFunctions.Console.ConsoleHelper;
using UseFullFunctions.Console.ExtendedConsole;
using UseFullFunctions.Console.ExtendedConsole.Out;
using UseFullFunctions.Console.Sounds;
using UseFullFunctions.Sounds;
using UseFullFunctions.Sounds.WaveGenerator;
using Xunit;

namespace UseFullFunctions.Tests.Console
{
    public class SoundsTests : ConsoleOutput
    {
        // 30 ms a quarter: every length below is a whole ms and 480 ms give a whole sample count.
        const int Q = 30;

        static Note N(NoteLength length, params Tone[] tones)
        {
            return new Note(length, tones);
        }

        static Tone T(ToneSort sort, int octave = 0)
        {
            return new Tone(sort, octave);
        }

        /// <summary>
        /// Notes are added one at a time, so a bar given more than it holds throws
        /// FullTactException here.
        /// </summary>
        static Tact Bar(params Note[] notes)
        {
            Tact t = new Tact();
            foreach (Note n in notes)
                t.Add(n);
            return t;
        }

        /// <summary>
        /// Four bars with a chord, a pause, a dotted note and a triplet: 16 quarters.
        /// </summary>
        internal static Play Melody(int quater)
        {
            // Every bar below adds up to four quarters, so the melody is 4 * 4 = 16 quarters long.
            Play play = new Play(new PlayOption { QuaterLength = quater });
            play.Tacts.Add(Bar(N(NoteLength.Quarter, T(ToneSort.C)), N(NoteLength.Quarter, T(ToneSort.D)),
                N(NoteLength.Quarter, T(ToneSort.E)), N(NoteLength.Quarter, T(ToneSort.F))));
            // A note built with no tones is a pause. The chord opening this bar is note index 4 of
            // the whole melody, and the pause is index 5.
            play.Tacts.Add(Bar(N(NoteLength.Half, T(ToneSort.C), T(ToneSort.E), T(ToneSort.G)),
                N(NoteLength.Quarter), N(NoteLength.Quarter, T(ToneSort.G))));
            // Quarter + 1 is a dotted quarter: 1.5 + 0.5 for the eighth + 2 for the half = 4
            // quarters.
            play.Tacts.Add(Bar(N(NoteLength.Quarter + 1, T(ToneSort.A)), N(NoteLength.Eighth, T(ToneSort.H)),
                N(NoteLength.Half, T(ToneSort.C, 1))));
            // Each triplet eighth lasts two thirds of an eighth, so the three together take one
            // quarter.
            play.Tacts.Add(Bar(new Note(NoteLength.Eighth, T(ToneSort.G)) { Triol = true },
                new Note(NoteLength.Eighth, T(ToneSort.Fis)) { Triol = true },
                new Note(NoteLength.Eighth, T(ToneSort.E)) { Triol = true },
                N(NoteLength.Quarter, T(ToneSort.D)), N(NoteLength.Half, T(ToneSort.C))));
            return play;
        }

        /// <summary>
        /// A triplet lasts two thirds of its written length in integer ms. At 30 ms a quarter, an
        /// eighth is 15 ms and its triplet is 15 * 2 / 3 = 10 ms.
        /// </summary>
        static int Ms(Play play, Note n)
        {
            int length = play.Option.ComputeNoteLength(n.Length);
            return n.Triol ? length * 2 / 3 : length;
        }

        static string Row(ExtendedConsole owner, int y)
        {
            return new string(Enumerable.Range(0, owner.Matrix.Width).Select(x => owner.Matrix.Chars[x, y]).ToArray());
        }

        /// <summary>
        /// The elapsed seconds stand in the top row from column 50 up to the next space. Parsing
        /// with the invariant culture reads the '.' decimal point the same way on every machine.
        /// </summary>
        static float Elapsed(string row0)
        {
            return float.Parse(row0.Substring(50).Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void MelodyModel()
        {
            Play play = Melody(Q);
            // Note indices run across all bars: 4 + 3 + 3 + 5 = 15 notes, so index 15 is already
            // past the end.
            Assert.Equal(15, play.NoteCount);
            Assert.Equal(3, play.GetNote(4).Tones.Count);
            Assert.Equal(0, play.GetNote(5).Frequenz);
            Assert.Null(play.GetNote(15));
            // Index 4 opens bar 2, and index 3 closes bar 1.
            Assert.True(play.FirstNote(4) && play.LastNote(3) && !play.LastNote(4));

            int sum = 0;
            for (int i = 0; i < play.NoteCount; i++)
            {
                Note n = play.GetNote(i);
                // Fill is a share of a four-quarter bar. A quarter gives 0.25 * 4 * 30 = 30 ms,
                // which must match Ms to three places.
                Assert.Equal(Ms(play, n), n.Fill() * 4 * Q, 3);
                sum += Ms(play, n);
            }
            // The lengths add up to 16 * 30 = 480 ms, and UsedTime gives the same total in
            // seconds.
            Assert.Equal(480, sum);
            Assert.Equal(0.48f, play.UsedTime, 4);

            // Bar 1 already holds four quarters, so a fifth is refused and the bar keeps its four
            // notes.
            Assert.Throws<FullTactException>(() => play.Tacts[0].Add(N(NoteLength.Quarter, T(ToneSort.G))));
            Assert.Equal(4, play.Tacts[0].Count);
        }

        [Fact]
        public void PlayMusicTakesTheMelodysLength()
        {
            Stopwatch sw = Stopwatch.StartNew();
            Melody(Q).PlayMusic();
            // Playing must not end much before the 480 ms of its notes; the upper bound leaves
            // room for overhead.
            Assert.InRange(sw.ElapsedMilliseconds, 470, 1500);
        }

        [Fact]
        public void PlaySongDrawsTheScreenAndTimesFromZero()
        {
            ExtendedConsole owner = new ExtendedConsole(80, 25);
            Player player = new Player { Play = Melody(Q), ExtendedWriter = new EasyWriterAsync(owner) };
            Stopwatch sw = Stopwatch.StartNew();
            player.PlaySong();
            Assert.InRange(sw.ElapsedMilliseconds, 470, 1500);

            Assert.StartsWith("Finish Song ...     Speed: 1Quater=30ms", Row(owner, 0));
            // Elapsed time counts from the start of the song, not from the machine's start.
            Assert.InRange(Elapsed(Row(owner, 0)), 0.47f, 1.5f);
            // The total length, 0.48 s, ends the top row.
            Assert.EndsWith(" / 0.48s", Row(owner, 0).TrimEnd());
            // Row 1 shows the last note: bar index 3 and note index 4 (the fifth note of that
            // bar), both counted from zero.
            Assert.StartsWith("Tact: 3             Note: 4", Row(owner, 1));
            // Rows 10, 12, 14, 16 and 18 each hold at least 16 dashes from column 20 on.
            for (int i = 0; i < 5; i++)
                Assert.StartsWith(new string('-', 16), Row(owner, 10 + 2 * i).Substring(20));
        }

        [Fact]
        public void PlaySongWaveSavesTheWaveAndShowsTheScreen()
        {
            // PlaySongWave writes test.wav into the working directory, so the test moves into a
            // fresh temp directory to read the file there.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string oldDir = Environment.CurrentDirectory;
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            try
            {
                Player player = new Player { Play = Melody(Q), ConsoleWriter = new ConsoleWriterAsync() };
                player.ConsoleWriter.ConsoleHelper.width = 80;
                player.ConsoleWriter.ConsoleHelper.height = 25;
                Stopwatch sw = Stopwatch.StartNew();
                player.PlaySongWave();
                Assert.InRange(sw.ElapsedMilliseconds, 470, 3000);

                byte[] file = File.ReadAllBytes("test.wav");
                // The file is 44 header bytes plus 480 ms of 16-bit mono at 44100 Hz. That is 480
                // * 44100 / 1000 = 21168 samples of 2 bytes each, 42380 bytes in all.
                Assert.Equal(44 + 480 * 44100 / 1000 * 2, file.Length);
                WaveGenerator w = new WaveGenerator(WaveExampleType.NotPredefined);
                w.GenerateFromPlay(Melody(Q));
                // A second generator built from the same melody must give exactly the bytes the
                // player saved.
                Assert.Equal(w.Save().ToArray(), file);

                // ConsoleWriterAsync writes to Console.Out, which ConsoleOutput has redirected
                // into output.
                string screen = output.ToString();
                Assert.StartsWith("Converting ...", screen);
                Assert.Contains("Playing Song ...", screen);
                Assert.Contains("Finish Song ... ", screen);
                // The dotted quarter of bar 3 is shown as Quarter+1/2, and the chord lists all
                // three tones with their octaves.
                Assert.Contains("Länge: Quarter+1/2", screen);
                Assert.Contains("Ton: C 0, E 0, G 0", screen);
                Assert.Contains("Ton: Pause", screen);
            }
            finally
            {
                // The old working directory is restored first, so the temp directory is no longer
                // in use when it is deleted.
                Environment.CurrentDirectory = oldDir;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void StopWaveStopsAtTheNextNote()
        {
            string oldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                ExtendedConsole owner = new ExtendedConsole(80, 25);
                // At 100 ms a quarter the melody lasts 1.6 s, long enough to stop it midway.
                Player player = new Player { Play = Melody(100), ExtendedWriter = new EasyWriterAsync(owner) };
                Thread t = new Thread(player.PlaySongWave);
                t.Start();
                // Waits up to 5 s for playing to begin before stopping.
                Assert.True(SpinWait.SpinUntil(() => Row(owner, 0).StartsWith("Playing"), 5000));
                player.StopWave();
                // The thread must end within a second of StopWave. The top row still says Playing,
                // because the song never reached its end.
                Assert.True(t.Join(1000));
                Assert.StartsWith("Playing Song ...", Row(owner, 0));
                // The elapsed time must stay under 1.2 s, less than the 1.6 s the whole song
                // takes.
                Assert.InRange(Elapsed(Row(owner, 0)), 0, 1.2f);
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
                // The wave was written into the temp directory, which was the working directory
                // while it played.
                File.Delete(Path.Combine(Path.GetTempPath(), "test.wav"));
            }
        }

        [Fact]
        public void FillAgreesWithComputeNoteLength()
        {
            // 96 ms a quarter keeps every length, dotted and triplet, a whole number of ms.
            PlayOption option = new PlayOption { QuaterLength = 96 };
            // Lengths scale from the quarter: dotted is 96 * 1.5 = 144, whole is 4 * 96 = 384, and
            // sixty-fourth is 96 / 16 = 6.
            Assert.Equal(96, option.ComputeNoteLength(NoteLength.Quarter));
            Assert.Equal(144, option.ComputeNoteLength(NoteLength.Quarter + 1));
            Assert.Equal(384, option.ComputeNoteLength(NoteLength.Whole));
            Assert.Equal(6, option.ComputeNoteLength(NoteLength.SixtyFourth));
            // Tries every NoteLength value from 0 to 13, plain and as a triplet. For example, a
            // triplet eighth is 48 * 2 / 3 = 32 ms.
            for (int v = 0; v <= 13; v++)
                foreach (bool triol in new[] { false, true })
                {
                    Note n = new Note((NoteLength)v) { Triol = triol };
                    int ms = option.ComputeNoteLength(n.Length);
                    Assert.Equal(triol ? ms * 2 / 3 : ms, n.Fill() * 4 * 96, 3);
                }

            // Twelve triplet eighths fill a bar exactly, a thirteenth does not fit.
            Tact bar = new Tact();
            // A triplet eighth fills 1/8 * 2/3 = 1/12 of a bar.
            for (int i = 0; i < 12; i++)
                bar.Add(new Note(NoteLength.Eighth) { Triol = true });
            Assert.Throws<FullTactException>(() => bar.Add(new Note(NoteLength.Eighth) { Triol = true }));
        }

        [Fact]
        public void FrequencyRule()
        {
            // A with no octave is 440 Hz, and each octave up or down doubles or halves it.
            Assert.Equal(440, T(ToneSort.A).Frequenz, 6);
            Assert.Equal(880, T(ToneSort.A, 1).Frequenz, 6);
            Assert.Equal(220, T(ToneSort.A, -1).Frequenz, 6);
            // The other tones follow equal temperament from A. C is nine semitones down, 440 *
            // 2^(-9/12) ≈ 261.6256, and H is two up, ≈ 493.8833.
            Assert.Equal(261.6256, T(ToneSort.C).Frequenz, 4);
            Assert.Equal(493.8833, T(ToneSort.H).Frequenz, 4);
            // A note of E and C reports E's frequency.
            Assert.Equal(329.6276, N(NoteLength.Half, T(ToneSort.E), T(ToneSort.C)).Frequenz, 4);
        }

        /// <summary>
        /// Goertzel filter at the 44100 Hz sample rate. It runs the recurrence over count samples
        /// starting at from, takes the magnitude at f and divides it by count, so a sine of
        /// amplitude A over whole periods gives about A / 2.
        /// </summary>
        static double Goertzel(short[] s, int from, int count, double f)
        {
            double k = 2 * Math.Cos(2 * Math.PI * f / 44100), s1 = 0, s2 = 0;
            for (int i = from; i < from + count; i++)
            {
                double s0 = s[i] + k * s1 - s2;
                s2 = s1;
                s1 = s0;
            }
            return Math.Sqrt(s1 * s1 + s2 * s2 - k * s1 * s2) / count;
        }

        [Fact]
        public void WaveLayoutAndFrequencies()
        {
            // Quarter A, quarter pause, half of C and E: 100 + 100 + 200 = 400 ms.
            Play play = new Play(new PlayOption { QuaterLength = 100 });
            play.Tacts.Add(Bar(N(NoteLength.Quarter, T(ToneSort.A)), N(NoteLength.Quarter),
                N(NoteLength.Half, T(ToneSort.C), T(ToneSort.E))));
            WaveGenerator w = new WaveGenerator(WaveExampleType.NotPredefined);
            w.GenerateFromPlay(play);
            MemoryStream stream = w.Save();
            // Save returns the stream rewound to its start.
            Assert.Equal(0, stream.Position);

            BinaryReader r = new BinaryReader(stream);
            // 400 * 44100 / 1000 = 17640 samples.
            int samples = 400 * 44100 / 1000;
            Assert.Equal("RIFF", Encoding.ASCII.GetString(r.ReadBytes(4)));
            // The RIFF size counts everything after its own field: 36 more header bytes plus 2
            // bytes per sample.
            Assert.Equal(36 + samples * 2, r.ReadInt32());
            Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(r.ReadBytes(8)));
            Assert.Equal(16, r.ReadInt32());
            // The header reads: PCM format 1, one channel, 44100 samples a second, 88200 bytes a
            // second, 2-byte blocks, 16 bits.
            Assert.Equal(new[] { 1, 1 }, new int[] { r.ReadInt16(), r.ReadInt16() });
            Assert.Equal(new[] { 44100, 88200 }, new[] { r.ReadInt32(), r.ReadInt32() });
            Assert.Equal(new[] { 2, 16 }, new int[] { r.ReadInt16(), r.ReadInt16() });
            Assert.Equal("data", Encoding.ASCII.GetString(r.ReadBytes(4)));
            Assert.Equal(samples * 2, r.ReadInt32());
            short[] s = Enumerable.Range(0, samples).Select(i => r.ReadInt16()).ToArray();
            Assert.Equal(stream.Length, stream.Position);

            // A at 440 Hz, then silence, then C and E summed; a semitone off stays faint.
            Assert.InRange(Goertzel(s, 0, 4410, 440), 5000, 20000);
            // 466.16 Hz is one semitone above A.
            Assert.InRange(Goertzel(s, 0, 4410, 466.16), 0, 2000);
            // Samples 4410 to 8819, the quarter pause, are all exactly zero.
            Assert.All(s.Skip(4410).Take(4410), v => Assert.Equal(0, v));
            Assert.InRange(Goertzel(s, 8820, 8820, 261.63), 2500, 20000);
            Assert.InRange(Goertzel(s, 8820, 8820, 329.63), 2500, 20000);
            // 293.66 Hz, a D, lies between the summed C and E.
            Assert.InRange(Goertzel(s, 8820, 8820, 293.66), 0, 2000);
        }
    }
}
