/*
 * A cached resource with two ids, a version and an optional updater. Reading Data first asks the
 * updater whether the slot is valid and lets it refresh the slot if not, so stale content is
 * rebuilt on access. The Invalid flag is kept for updaters and callers, but the getter itself does
 * not read it.
 */
using System;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Ressources
{
    public class RessourceSlot<T>
    {
        public int ID1
        {
            get;
            internal set;
        }

        public int ID2
        {
            get;
            internal set;
        }

        public RessourceUpdater<T> Updater
        {
            get;
            set;
        }

        private T dataContent = default(T);
        public T Data
        {
            get
            {
                if (Updater != null)
                {
                    if (!Updater.IsValid(this))
                        Updater.Validate(this);
                }

                return dataContent;
            }
            set
            {
                dataContent = value;
            }
        }

        public ulong Version
        {
            get;
            set;
        }

        public bool Invalid
        {
            get;
            set;
        }

        public RessourceSlot()
        {
            Data = default(T);
            Invalid = true;
        }

        public RessourceSlot(T data)
        {
            Data = data;
            Invalid = false;
        }

        public void Destroy()
        {
            // Reading Data here goes through the getter, so an updater may validate the slot just
            // before its data is disposed.
            if (Data is IDisposable)
                ((IDisposable)Data).Dispose();

            Data = default(T);

            Invalid = true;
        }
    }
}
