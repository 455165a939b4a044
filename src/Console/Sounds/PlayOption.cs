/*
 * Holds the playback options and turns a NoteLength into milliseconds, with every duration scaled
 * from the length of one quarter.
 */
using System;
using System.Collections.Generic;
using System.Media;
using UseFullFunctions.Console.ConsoleHelper;

namespace UseFullFunctions.Console.Sounds
{
    public class PlayOption
    {
        /// <summary>
        /// Schnelllung der Wiederhollung in ms
        /// </summary>
        public int QuaterLength = 1000;

        public List<float> EmphasiseLevels = new List<float>();

        /// <summary>
        /// Berechnet die Dauer die die Note abspieln soll.
        /// </summary>
        /// <param name="length">Die Note von der die Dauer ermittelt werden soll</param>
        /// <returns>Die Dauer der Note in ms</returns>
        public int ComputeNoteLength(NoteLength length)
        {
            // Every two enum steps remove one halving of four quarters. At 1000 ms, value 8 gives
            // 4000/2/2 = 1000 ms, and the odd value 9 adds half of that for 1500 ms. Values of 12
            // or more leave the full 4000.
            int Dauer = 6 - ((int)length / 2);
            int basic = 4 * QuaterLength;
            
            for (int i = 0; i < Dauer; i++)
                basic /= 2;
            if ((int)length % 2 == 1) 
                basic += basic / 2;
            
            return basic;
        }


    }
}
