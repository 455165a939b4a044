/*
 * Holds a melody as a list of bars. Each bar is a Note collection that refuses a note once the
 * summed Fill of its notes would pass MaxTactLength. Play owns the bars and the shared PlayOption.
 * A note can be addressed inside its bar or by one running index over the whole melody, which
 * GetNote, FirstNote and LastNote map back by subtracting bar sizes in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UseFullFunctions.Console.Sounds
{
    public class FullTactException: Exception
    { 
        
    }


    /// <summary>
    /// A bar whose capacity is measured in summed Fill values rather than in note count. Add and
    /// the indexer setter enforce it, while Remove and Clear only free space.
    /// </summary>
    public class Tact: ICollection<Note>
    {
        private List<Note> basic = new List<Note>();
        public List<Tact> SubTacts = new List<Tact>();

        public float MaxTactLength = 1;

        public float TactLength
        {
            get
            {
                // Recomputed from the notes on every read, so it always matches the current
                // contents.
                return basic.Sum(n => n.Fill());
            }
        }

        public Note this[int index]
        {
            get
            {
                return basic[index];
            }
            set
            {
                // Checks the bar as it would be after the swap. With a limit of 1 and a total of
                // 0.75, swapping a 0.25 note for a 0.5 note gives 1.0 and is accepted. Swapping it
                // for a 0.75 note gives 1.25, throws and leaves the bar unchanged.
                if (TactLength - basic[index].Fill() + value.Fill() > MaxTactLength)
                    throw new FullTactException();
                basic[index] = value;
            }
        }

        public void Add(Note item)
        {
            // Throws before adding, so a rejected note never enters the bar; filling the limit
            // exactly is allowed.
            if (TactLength + item.Fill() > MaxTactLength)
                throw new FullTactException();
            basic.Add(item);
        }

        public void Clear()
        {
            basic.Clear();
        }

        public bool Contains(Note item)
        {
            return basic.Contains(item);
        }

        public void CopyTo(Note[] array, int arrayIndex)
        {
            basic.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return basic.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Note item)
        {
            return basic.Remove(item);
        }

        public IEnumerator<Note> GetEnumerator()
        {
            return basic.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return basic.GetEnumerator();
        }

        public Tact()
        {

        }

        public Tact(float MaxTactLength)
        {
            this.MaxTactLength = MaxTactLength;
        }
    }

    public class Play
    {
        #region Properties
        private PlayOption _Option;
        public PlayOption Option
        {
            get { return _Option; }
            private set { _Option = value; }
        }


        private List<Tact> _Tacts;
        public List<Tact> Tacts
        {
            get { return _Tacts; }
            private set { _Tacts = value; }
        }
        #endregion

        #region Meths
        /// <summary>
        /// Constuktor
        /// </summary>
        /// <param name="Option">Die Optionen die für die Wiedergabe verwendet werden sollen</param>
        public Play(PlayOption Option)
        {
            this.Option = Option;
            Tacts = new List<Tact>();
        }

        /// <summary>
        /// Spielt das Lied ab <see cref="Option"/>
        /// </summary>
        public void PlayMusic()
        {
            for (int i = 0; i < Tacts.Count; i++)
            {
                for (int j = 0; j < Tacts[i].Count; j++)
                {
                    Note n = Tacts[i][j];
                    n.Play(Option);
                }
            }
        }

        /// <summary>
        /// Gibt die Note mit dem angegebenen Index zurück
        /// </summary>
        /// <param name="Index">Der Index der Note im Lied</param>
        /// <returns>Die Note mit dem angegebenen Index</returns>
        public Note GetNote(int Index)
        {

            if (Index < 0)
                return null;
            // Subtracts each bar's size until the index fits. With bars of 3 and 4 notes, index 5
            // passes the first bar, becomes 2 and returns the third note of the second bar. Empty
            // bars are passed over, and an index at or past NoteCount returns null.
            for (int i = 0; i < Tacts.Count; i++)
            {
                if (Index < Tacts[i].Count)
                    return Tacts[i][Index];
                Index -= Tacts[i].Count;
            }
            return null;
        }

        /// <summary>
        /// Gibt zurück ob eine Note die letzte im Takt ist.
        /// </summary>
        /// <param name="Index">Der Index der Note für die Abfrage</param>
        /// <returns>Ob die Not eine Letze im Takt ist</returns>
        public bool LastNote(int Index)
        {
            if (Index < 0)
                return false;

            for (int i = 0; i < Tacts.Count; i++)
            {
                // Same walk as GetNote; true only when the position left inside the bar is its
                // last one, and false for any index outside the melody.
                if (Index < Tacts[i].Count)
                    return Index == Tacts[i].Count - 1;
                Index -= Tacts[i].Count;
            }
            return false;
        }

        /// <summary>
        /// Gibt zurück ob eine Note die erste im Takt ist.
        /// </summary>
        /// <param name="Index">Der Index der Note für die Abfrage</param>
        /// <returns>Ob die Not eine Erste im Takt ist</returns>
        public bool FirstNote(int Index)
        {
            if (Index < 0)
                return false;

            for (int i = 0; i < Tacts.Count; i++)
            {
                // What is left of Index is the position inside the bar, so the note opens a bar
                // exactly when nothing is left.
                if (Index < Tacts[i].Count)
                    return Index == 0;
                Index -= Tacts[i].Count;
            }
            return false;
        }

        public int NoteCount
        {
            get
            {
                int ret = 0;
                foreach (Tact t in Tacts)
                    ret += t.Count;
                return ret;
            }
        }
        /// <summary>
        /// Gibt die Gesamte Spielzeit des Aktettes zurück
        /// </summary>
        /// <returns>Die Dauer des Spieles in [s]</returns>
        public float UsedTime
        {
            get
            {
                float sum = Tacts.Sum(t => t.TactLength);
                // TactLength counts in units of four quarters: two full bars of 1 at 500 ms per
                // quarter give 2 * 2000 = 4000 ms, returned as 4 s.
                sum *= (Option.QuaterLength * 4);
                //in [s]
                sum /= 1000;
                return sum;
            }
        }
        #endregion

    }
}
