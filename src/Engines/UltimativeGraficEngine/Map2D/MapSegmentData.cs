/*
 * Raw byte form of one segment, holding segment metadata, a path and the segment's location. Each
 * cell holds its own byte array. Cells stays null until InitialCells runs, so every cell accessor
 * throws NullReferenceException before that. After InitialCells, each cell array is null until it
 * is set.
 */
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    public class MapSegmentData
    {
        public byte[] Meta;
        internal byte[,][] Cells;
        public string Path;
        public Point SegmentLocation;
        public int ConstantCellDataSize;

        public byte[] this[int x, int y]
        {
            get
            {
                return Cells[x, y];
            }
            set
            {
                Cells[x, y] = value;
            }
        }
        public byte[] GetCell(int x, int y)
        {
            return Cells[x, y];
        }
        public void SetCell(int x, int y, byte[] Data)
        {
            Cells[x, y] = Data;
        }

        public byte[] this[Point p]
        {
            get
            {
                return Cells[p.X, p.Y];
            }
            set
            {
                Cells[p.X, p.Y] = value;
            }
        }
        public byte[] GetCell(Point p)
        {
            return Cells[p.X, p.Y];
        }
        public void SetCell(Point p, byte[] Data)
        {
            Cells[p.X, p.Y] = Data;
        }

        /// <summary>
        /// Only InitialCells updates this, so it matches the Cells dimensions as long as Cells is
        /// not replaced some other way.
        /// </summary>
        public Size DataSize { get; private set; }

        public void InitialCells(int Width, int Height)
        {
            Cells = new byte[Width, Height][];
            DataSize = new Size(Width, Height);
        }
        public void InitialCells(Size Size)
        {
            Cells = new byte[Size.Width, Size.Height][];
            DataSize = Size;
        }
    }
}
