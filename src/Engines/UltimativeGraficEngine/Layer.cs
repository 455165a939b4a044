using System;
using System.Collections.Generic;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// <para>A Layer a a Collection of Cells. Layers are used to create different Layering effects.</para>
    /// </summary>
    public sealed class Layer
    {
        #region Constructor

        internal Layer(int Number)
        {
            this.Number = Number;
            Cells = new List<Cell>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the Number of the Layer.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// Determinates if the Layer is visible.
        /// </summary>
        public bool Visible = true;

        /// <summary>
        /// <para>Gets the Cells on this Layer.</para>
        /// </summary>
        public List<Cell> Cells { get; private set; }

        #region Internal Fields

        private Action<Size> DisplayResizeEvent;
        #endregion
        #endregion

        #region Public Methodes
        /// <summary>
        /// <para>Adds a Cell to this layer.</para>
        /// </summary>
        /// <param name="cell">The Cell to add.</param>
        /// <returns>The Cell that was added.</returns>
        public Cell Add(Cell cell)
        {
            Cells.Add(cell);
            return cell;
        }

        #region Representor Methodes
        //Make Draw
        internal void DoDraw(Graphic.Graphics g)
        {
            if (!Visible) return;
            foreach (Cell cell in Cells.ToArray())
            {
                cell.MakeAbsolute(MainGraphic.Display.Size);
                cell.DoDraw(g);
            }
        }
        internal bool MouseEvent(MouseEvents me, Point Location, Cell asked)
        {
            //Make List
            Cell[] CellArray = Cells.ToArray();
            for (int i = CellArray.Length - 1; i >= 0; i--)
            {
                if (CellArray[i] == asked) continue;
                CellArray[i].MakeAbsolute(MainGraphic.Display.Size);
                if ((me & MouseEvents.Down) == MouseEvents.Down)
                    if (CellArray[i].DoMDown(Location, me)) return true;
                if ((me & MouseEvents.Move) == MouseEvents.Move)
                    if (CellArray[i].DoMMove(Location, me)) return true;
                if ((me & MouseEvents.Up) == MouseEvents.Up)
                    if (CellArray[i].DoMUp(Location, me)) return true;
            }
            return false;
        }
        //Make Display Event
        internal void DoResize(Size ns)
        {
            if (DisplayResizeEvent != null) DisplayResizeEvent(ns);
        }
        public event Action<Size> DisplayResized
        {
            add
            {
                this.DisplayResizeEvent += value;
            }
            remove
            {
                this.DisplayResizeEvent -= value;
            }
        }
        #endregion
        #endregion

    }
}
