/*
 * Base for every graphic element. It ties the element to one GraphicsManager, refuses a manager of
 * another backend, and coordinates with the manager's dispose worker. The constructor adds the
 * element to the worker and Dispose removes it. RefreshRessources marks an element the worker
 * disposed as live again, so that subclasses can rebuild their native object. BeginDraw and
 * EndDraw bracket one use of the element through two events.
 */
using System;
using System.Threading;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    public abstract class GraphicElement : Misc.Disposable
    {
        internal ManualResetEvent ResetEvent = null;
        internal ManualResetEvent DisposerEvent = null;

        GraphicsManager manager;

        protected abstract bool SupportGraphicsId(string id);
        public GraphicsManager Manager { get => manager; 
            protected set => manager = value; }


        internal int LastUsed = Environment.TickCount;

        protected internal bool AutoDispose = true;
        internal bool Fixed = false;
        public GraphicElement(GraphicsManager manager)
        {
            // An element the checks below refuse has no events and no manager, so its finalizers
            // must not run; they are registered again once both are set.
            GC.SuppressFinalize(this);
            if (manager == null)
                throw new ArgumentNullException("manager");
            // A manager without a GraphicsId skips the backend check.
            if (manager.GraphicsId != null && !SupportGraphicsId(manager.GraphicsId))
                throw new NotSupportedException();
            ResetEvent = new ManualResetEvent(true);
            DisposerEvent = new ManualResetEvent(true);
            Manager = manager;
            GC.ReRegisterForFinalize(this);
            manager.DisposeWorkerAdd(this);
        }
        public override void Dispose()
        {
            base.Dispose();
            // Skipped while the manager itself is disposing or already disposed.
            if (!Manager.IsDisposing && !Manager.IsDisposed)
                Manager.DisposeWorkerRemove(this);
        }
        public virtual bool RefreshRessources()
        {
            // Returns true only when the element was disposed and is now marked live again.
            // Overrides rebuild their native object only in that case.
            if (IsDisposed)
            {
                IsDisposed = false;
                Manager.DisposeWorkerAdd(this);
                return true;
            }
            return false;
        }

        public void BeginDraw()
        {
            // Blocks while DisposerEvent is reset, then resets ResetEvent, which stays reset until
            // EndDraw sets it.
            DisposerEvent.WaitOne();
            ResetEvent.Reset();
            Manager.DisposeWorkerWait(this);
            RefreshRessources();
        }
        public void EndDraw()
        {
            ResetEvent.Set();
        }

        ~GraphicElement()
        {
            ResetEvent.Close();
            ResetEvent.Dispose();
            DisposerEvent.Close();
            DisposerEvent.Dispose();
        }
    }
}
