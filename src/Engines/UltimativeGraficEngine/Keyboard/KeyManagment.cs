/*
 * Routes keyboard events through three tiers of key catchers. When the primary watcher holds any
 * catcher, only its top entry sees the key and the normal list is skipped. Otherwise the normal
 * list offers the key to each catcher in order until one reports it handled. Whatever neither tier
 * handles falls through to the System list, a single static list shared by every KeyManagment
 * instance. Each catcher fires all its subscribed handlers and reports the key handled if any of
 * them returned true.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Keyboard
{
#pragma warning disable 1591 // Missing xml comment for publicly visible type or member

    public class KeyManagment
    {
        internal KeyManagment()
        {
            Normal = new KeyLister();
            Primary = new KeyPrimaryWatcher();
        }

        public KeyLister Normal { get; private set; }
        /// <summary>
        /// Backed by a static field, so all instances see and modify the same list.
        /// </summary>
        public KeyLister System
        {
            get
            {
                return system;
            }
        }
        public KeyPrimaryWatcher Primary { get; private set; }

        public void DoKDown(Keys key)
        {
            // A non-empty primary watcher takes precedence: even when its top catcher does not
            // handle the key, the normal list is not consulted before System.
            if (Primary.Count > 0)
            {
                if (Primary.DoKDown(key)) return;
            }
            else
            {
                if (Normal.DoKDown(key)) return;
            }
            System.DoKDown(key);
        }
        public void DoKUp(Keys key)
        {
            if (Primary.Count > 0)
            {
                if (Primary.DoKUp(key)) return;
            }
            else
            {
                if (Normal.DoKUp(key)) return;
            }
            System.DoKUp(key);
        }
        public void DoKPress(char key)
        {
            if (Primary.Count > 0)
            {
                if (Primary.DoKPress(key)) return;
            }
            else
            {
                if (Normal.DoKPress(key)) return;
            }
            System.DoKPress(key);
        }

        private static KeyLister system = new KeyLister();
    }
    /// <summary>
    /// Keeps catchers in a stack-like list where the last entry is the top, and only that entry
    /// receives key events.
    /// </summary>
    public class KeyPrimaryWatcher
    {
        private List<KeyCatcher> list = new List<KeyCatcher>();
        
        internal KeyPrimaryWatcher() { }

        public void Add(KeyCatcher catcher, object Tocken)
        {
            // The token is written onto the catcher itself. Adding the same catcher twice leaves
            // two list entries that share the newest token.
            catcher.Token = Tocken;
            list.Add(catcher);
        }
        public bool Contains(KeyCatcher catcher)
        {
            return list.Contains(catcher);
        }
        public bool Contains(object Tocken)
        {
            // Object.Equals compares tokens by value where the token type overrides Equals, and a
            // null token matches catchers whose token is null.
            return list.Exists((kc) => Equals(kc.Token, Tocken));
        }

        public void Remove(object Tocken)
        {
            // Removes every catcher carrying the token, not only the first.
            list.RemoveAll((k) => Equals(k.Token, Tocken));
        }
        public void Remove(KeyCatcher catcher)
        {
            list.RemoveAll((k) => k == catcher);
        }
        public void Remove()
        {
            list.Clear();
        }

        public void MoveHigher(object Tocken)
        {
            int index = list.FindIndex((k) => Equals(k.Token, Tocken));
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            // After removal the list is one shorter, so index + 1 is valid unless the catcher was
            // already last. With [A,B,C], moving B gives [A,C,B], while moving C reinserts it at 2
            // and leaves the order unchanged.
            list.Insert((index + 1) <= (list.Count) ? (index + 1) : index, kc);
        }
        public void MoveHigher(KeyCatcher catcher)
        {
            int index = list.FindIndex((k) => k == catcher);
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            list.Insert((index + 1) <= (list.Count) ? (index + 1) : index, kc);
        }
        public void MoveLower(object Tocken)
        {
            int index = list.FindIndex((k) => Equals(k.Token, Tocken));
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            // Moving the first catcher reinserts it at index 0 and leaves the order unchanged; any
            // other catcher swaps with its lower neighbour.
            list.Insert((index - 1) >= 0 ? (index - 1) : index, kc);
        }
        public void MoveLower(KeyCatcher catcher)
        {
            int index = list.FindIndex((k) => k == catcher);
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            list.Insert((index - 1) >= 0 ? (index - 1) : index, kc);
        }
        public void MoveBottom(object Tocken)
        {
            int index = list.FindIndex((k) => Equals(k.Token, Tocken));
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            // Index 0 is the bottom, the entry farthest from receiving input.
            list.Insert(0, kc);
        }
        public void MoveBottom(KeyCatcher catcher)
        {
            int index = list.FindIndex((k) => k == catcher);
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            list.Insert(0, kc);
        }
        public void MoveTop(object Tocken)
        {
            int index = list.FindIndex((k) => Equals(k.Token, Tocken));
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            // Appending makes the catcher the top, the one that now receives key events.
            list.Add(kc);
        }
        public void MoveTop(KeyCatcher catcher)
        {
            int index = list.FindIndex((k) => k == catcher);
            if (index == -1) return;
            KeyCatcher kc = list[index];
            list.RemoveAt(index);
            list.Add(kc);
        }
        
        public int Count
        {
            get
            {
                return list.Count;
            }
        }
        internal bool DoKDown(Keys key)
        {
            if (list.Count == 0) return false;
            // Only the top catcher is asked, and its answer is returned directly.
            return list[list.Count - 1].DoKDown(key);
        }
        internal bool DoKUp(Keys key)
        {
            if (list.Count == 0) return false;
            return list[list.Count - 1].DoKUp(key);
        }
        internal bool DoKPress(char key)
        {
            if (list.Count == 0) return false;
            return list[list.Count - 1].DoKPress(key);
        }
    }
    /// <summary>
    /// A plain list of catchers tried in index order. The first one that reports the key handled
    /// stops the search, so earlier entries have priority.
    /// </summary>
    public class KeyLister : List<KeyCatcher>
    {
        internal KeyLister() { }

        internal bool DoKUp(Keys key)
        {
            for (int i = 0; i < Count; i++) if (this[i].DoKUp(key)) return true;
            return false;
        }
        internal bool DoKDown(Keys key)
        {
            for (int i = 0; i < Count; i++) if (this[i].DoKDown(key)) return true;
            return false;
        }
        internal bool DoKPress(char key)
        {
            for (int i = 0; i < Count; i++) if (this[i].DoKPress(key)) return true;
            return false;
        }
    }
    public class KeyCatcher
    {
        public event KeyUpDownHandle KUp;
        public event KeyUpDownHandle KDown;
        public event KeyPressHandle KPress;

        /// <summary>
        /// Set by KeyPrimaryWatcher.Add and used there to find, move and remove the catcher.
        /// </summary>
        internal object Token;

        internal bool DoKUp(Keys k)
        {
            bool handeled = false;
            if (KUp != null)
            {
                // Every handler runs even after one has handled the key, and the results are
                // combined with OR. Each handler must return a bool, or the cast fails.
                System.Delegate[] Dels = KUp.GetInvocationList();
                foreach (System.Delegate d in Dels) handeled |= (bool)d.DynamicInvoke(k);
            }
            return handeled;
        }
        internal bool DoKDown(Keys k)
        {
            bool handeled = false;
            if (KDown != null)
            {
                System.Delegate[] Dels = KDown.GetInvocationList();
                foreach (System.Delegate d in Dels)
                    handeled |= (bool)d.DynamicInvoke(k);
            }
            return handeled;
        }
        internal bool DoKPress(char k)
        {
            bool handeled = false;
            if (KPress != null)
            {
                System.Delegate[] Dels = KPress.GetInvocationList();
                foreach (System.Delegate d in Dels)
                    handeled |= (bool)d.DynamicInvoke(k);
            }
            return handeled;
        }
    }
#pragma warning restore 1591 // Missing xml comment for publicly visible type or member

}
