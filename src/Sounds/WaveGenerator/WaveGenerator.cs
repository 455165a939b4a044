/*
 * Renders a melody into 16-bit mono PCM at 44.1 kHz and saves it as a RIFF/WAVE file or into a
 * MemoryStream. Each note lasts as long as Player.PlaySongWave waits for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UseFullFunctions.Console.Sounds;

namespace UseFullFunctions.Sounds.WaveGenerator
{
    public class WaveGenerator
    {
        public const int SampleRate = 44100;

        private short[] samples = new short[0];

        /// <param name="Type">NotPredefined: the wave comes from GenerateFromPlay</param>
        public WaveGenerator(WaveExampleType Type)
        {
        }

        /// <summary>
        /// Erzeugt die Welle des ganzen Liedes, Note für Note
        /// </summary>
        /// <param name="Play">Das Lied</param>
        public void GenerateFromPlay(Play Play)
        {
            List<short> wave = new List<short>();
            int time = 0;
            foreach (Tact t in Play.Tacts)
                foreach (Note n in t)
                {
                    int length = Play.Option.ComputeNoteLength(n.Length);
                    if (n.Triol)
                        length = length * 2 / 3;
                    // Start and end come from the running time in ms, so rounding never adds up.
                    long start = (long)time * SampleRate / 1000;
                    time += length;
                    long end = (long)time * SampleRate / 1000;
                    // A chord's tones are summed and scaled by their count; a pause stays silent.
                    for (long s = start; s < end; s++)
                    {
                        double v = 0;
                        for (int j = 0; j < n.Tones.Count; j++)
                            v += Math.Sin(2 * Math.PI * n.Tones[j].Frequenz * (s - start) / SampleRate);
                        wave.Add(n.Tones.Count == 0 ? (short)0 : (short)(v / n.Tones.Count * short.MaxValue / 2));
                    }
                }
            samples = wave.ToArray();
        }

        /// <summary>
        /// Speichert die Welle als WAV-Datei
        /// </summary>
        public void Save(string path)
        {
            using (MemoryStream stream = Save())
                File.WriteAllBytes(path, stream.ToArray());
        }

        /// <summary>
        /// Schreibt die Welle als WAV in einen Stream, an Position 0
        /// </summary>
        public MemoryStream Save()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + samples.Length * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);              // PCM
            w.Write((short)1);              // mono
            w.Write(SampleRate);
            w.Write(SampleRate * 2);        // bytes per second
            w.Write((short)2);              // bytes per sample
            w.Write((short)16);             // bits per sample
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(samples.Length * 2);
            foreach (short s in samples)
                w.Write(s);
            w.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
