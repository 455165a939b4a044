/*
 * One screen of the engine, holding an ordered list of layers, its own key handling and the cell
 * that currently has focus. Mouse input goes to the active cell first and then to visible layers
 * from last to first. Draw calls go to layers from first to last. A resize raises DisplayResized
 * before each layer is resized.
 */
using System;
using System.Collections.Generic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Keyboard;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    public sealed class Segment
    {
        private Action<Size> displayResized;

        private object key;

        private KeyManagment keyManagment;

        private Cell ActiveCellField;

        /// <summary>
        /// List order is the stacking order: index 0 is drawn first and asked last for mouse input.
        /// </summary>
        internal List<Layer> Layer = new List<Layer>();

        internal Segment(object Key)
        {
            this.Key = Key;
            KeyManagment = new KeyManagment();
        }

        public object Key
        {
            get { return key; }
            private set { key = value; }
        }

        public KeyManagment KeyManagment
        {
            get { return keyManagment; }
            private set { keyManagment = value; }
        }

        /// <summary>
        /// The active cell sees the event first and consumes it by returning true; otherwise layers
        /// are tried from topmost to bottom, without asking that cell again.
        /// </summary>
        public void MouseEvent(MouseEvents me, Point Location)
        {
            // Captured so that each layer can be told which cell already saw this event.
            Cell asked = ActiveCell;
            if (ActiveCell != null)
            {
                // The flags are tested in the order Down, Move, Up. A value combining several
                // flags can reach more than one handler, until one of them returns true.
                if ((me & MouseEvents.Down) == MouseEvents.Down && ActiveCell.DoMDown(Location, me)) return;
                if ((me & MouseEvents.Move) == MouseEvents.Move && ActiveCell.DoMMove(Location, me)) return;
                if ((me & MouseEvents.Up) == MouseEvents.Up && ActiveCell.DoMUp(Location, me)) return;
            }

            // A layer that returns true stops the search, and invisible layers are skipped.
            for (int i = LayerCount - 1; i >= 0; i--)
                if (Layer[i].Visible)
                    if (Layer[i].MouseEvent(me, Location, asked))
                        break;
        }

        internal void Draw(Graphic.Graphics g)
        {
            // Every layer's DoDraw is called, whether or not its Visible flag is set.
            foreach (Layer l in Layer)
                l.DoDraw(g);
        }

        public Layer this[int number]
        {
            get
            {
                return Layer[number];
            }
        }

        public int LayerCount
        {
            get
            {
                return Layer.Count;
            }
        }

        public Cell ActiveCell
        {
            get { return ActiveCellField; }
            set { ActiveCellField = value; }
        }

        public void DoResize(Size ns)
        {
            // Subscribers receive the new size before the layers adjust.
            if (displayResized != null)
                displayResized(ns);

            for (int i = 0; i < LayerCount; i++)
                Layer[i].DoResize(ns);
        }

        public event Action<Size> DisplayResized
        {
            // Uses the same lock-free retry as Sprite.Draw: the combined delegate is stored only
            // if the field still holds the value it was built from.
            add
            {
                Action<Size> current = this.displayResized;
                Action<Size> assumed;
                do
                {
                    assumed = current;
                    Action<Size> updated = (Action<Size>)Delegate.Combine(assumed, value);
                    current = System.Threading.Interlocked.CompareExchange<Action<Size>>(
                    ref this.displayResized, updated, assumed);
                }
                while ((object)current != (object)assumed);
            }
            remove
            {
                Action<Size> current = this.displayResized;
                Action<Size> assumed;
                do
                {
                    assumed = current;
                    Action<Size> updated = (Action<Size>)Delegate.Remove(assumed, value);
                    current = System.Threading.Interlocked.CompareExchange<Action<Size>>(
                    ref this.displayResized, updated, assumed);
                }
                while ((object)current != (object)assumed);
            }
        }
    }
}
