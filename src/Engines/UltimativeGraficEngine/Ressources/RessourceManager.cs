/*
 * Stores resource slots in a two-level dictionary keyed by id1 and then id2, with SmartPin
 * overloads that unpack the pair. An entry is either created with data and a version, or created
 * empty and filled through DefaultUpdater.Validate. GetEntry creates missing entries the second
 * way. Removing an entry or disposing the manager destroys the slot data, disposing it when it is
 * IDisposable. RessourceCount tracks the number of entries.
 */
using System;
using System.Collections.Generic;
using UseFullFunctions.Misc;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Ressources
{
    public class RessourceManager<T> : Disposable
    {
        /// <summary>
        /// An inner dictionary is created the first time an id1 is used, and RemoveEntry drops it
        /// once it is empty.
        /// </summary>
        private Dictionary<int, Dictionary<int, RessourceSlot<T>>> Ressources;

        private ulong ressourceCount = 0;

        public RessourceUpdater<T> DefaultUpdater { get; set; }

        public RessourceManager()
        {
            Ressources = new Dictionary<int, Dictionary<int, RessourceSlot<T>>>();
        }

        /// <summary>
        /// Overrides the base Dispose, so a call through the base type or IDisposable runs this
        /// cleanup too.
        /// </summary>
        public override void Dispose()
        {
            // Destroy is called on each slot before the dictionaries are cleared, so disposable
            // data is released.
            foreach (KeyValuePair<int, Dictionary<int, RessourceSlot<T>>> k in Ressources)
            {
                foreach (KeyValuePair<int, RessourceSlot<T>> k2 in k.Value)
                {
                    k2.Value.Destroy();
                }
            }

            Ressources.Clear();

            base.Dispose();
        }

        /// <summary>
        /// An existing id1/id2 pair makes Dictionary.Add throw ArgumentException, and the count is
        /// raised only after Add succeeds. The slot takes DefaultUpdater as it is at this moment,
        /// so later changes to DefaultUpdater do not reach existing slots.
        /// </summary>
        public RessourceSlot<T> AddEntry(int id1, int id2, T Data, ulong Version)
        {
            if (!Ressources.ContainsKey(id1))
                Ressources.Add(id1, new Dictionary<int, RessourceSlot<T>>());

            RessourceSlot<T> slot = new RessourceSlot<T>();
            slot.ID1 = id1;
            slot.ID2 = id2;
            slot.Data = Data;
            slot.Version = Version;
            slot.Invalid = false;
            slot.Updater = DefaultUpdater;

            Ressources[id1].Add(id2, slot);

            ressourceCount++;

            return slot;
        }

        public RessourceSlot<T> AddEntry(SmartPin pin, T Data, ulong Version)
        {
            return AddEntry(pin.Id1, pin.Id2, Data, Version);
        }

        public RessourceSlot<T> AddEntry(int id1, int id2)
        {
            // Without an updater the new slot could never get data, so this throws before any
            // dictionary is changed.
            if (DefaultUpdater == null) throw new ArgumentNullException("DefaultUpdater");

            if (!Ressources.ContainsKey(id1))
                Ressources.Add(id1, new Dictionary<int, RessourceSlot<T>>());

            RessourceSlot<T> slot = new RessourceSlot<T>();
            slot.ID1 = id1;
            slot.ID2 = id2;
            slot.Updater = DefaultUpdater;
            // Validate runs before the slot is stored. If it throws, the manager is left without
            // the entry, although an empty inner dictionary for id1 may remain.
            DefaultUpdater.Validate(slot);

            Ressources[id1].Add(id2, slot);

            ressourceCount++;

            return slot;
        }
        
        public RessourceSlot<T> AddEntry(SmartPin pin)
        {
            return AddEntry(pin.Id1, pin.Id2);
        }

        /// <summary>
        /// If the entry exists, its slot is reused after its old data is destroyed, keeping the
        /// slot's identity and updater. Otherwise a new entry is added.
        /// </summary>
        public RessourceSlot<T> AddOrSetEntry(int id1, int id2, T Data, ulong Version)
        {
            if (ExistsEntry(id1, id2))
            {
                RessourceSlot<T> slot = GetEntry(id1, id2);
                slot.Destroy();
                slot.Data = Data;
                slot.Invalid = false;
                slot.Version = Version;
                return slot;
            }
            return AddEntry(id1, id2, Data, Version);
        }

        public RessourceSlot<T> AddOrSetEntry(SmartPin pin, T Data, ulong Version)
        {
            return AddOrSetEntry(pin.Id1, pin.Id2, Data, Version);
        }

        public bool ExistsEntry(int id1, int id2)
        {
            if (!Ressources.ContainsKey(id1))
                return false;

            return Ressources[id1].ContainsKey(id2);
        }

        public bool ExistsEntry(SmartPin pin)
        {
            return ExistsEntry(pin.Id1, pin.Id2);
        }

        public RessourceSlot<T> GetEntry(int id1, int id2)
        {
            // A missing entry is created through AddEntry(id1, id2), which throws
            // ArgumentNullException if DefaultUpdater is null. Validate then runs a second time on
            // the new slot here.
            if (!ExistsEntry(id1, id2))
            {
                RessourceSlot<T> slot = AddEntry(id1, id2);
                DefaultUpdater.Validate(slot);
                return slot;
            }

            return Ressources[id1][id2];
        }

        public RessourceSlot<T> GetEntry(SmartPin pin)
        {
            return GetEntry(pin.Id1, pin.Id2);
        }

        /// <summary>
        /// Throws KeyNotFoundException if either id is missing, before the count changes.
        /// </summary>
        public void RemoveEntry(int id1, int id2)
        {
            // The data is destroyed even if callers still hold a reference to the slot.
            Ressources[id1][id2].Destroy();
            Ressources[id1].Remove(id2);

            if (Ressources[id1].Count == 0)
                Ressources.Remove(id1);

            ressourceCount--;
        }

        public void RemoveEntry(SmartPin pin)
        {
            RemoveEntry(pin.Id1, pin.Id2);
        }

        public ulong RessourceCount { get { return ressourceCount; } }
    }
}
