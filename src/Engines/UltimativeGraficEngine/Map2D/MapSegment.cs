/*
 * A fixed-size grid of map cells for one segment, stored in a two-dimensional array indexed x
 * first. The indexers and the GetCell and SetCell methods all read and write the same array.
 * Indices outside the size given at construction throw IndexOutOfRangeException.
 */
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    public class MapSegment<T> where T : MapCell
    {
        public object Meta = null;
        internal int ConstantCellDataSize;
        internal T[,] Data;
        public Point Location;

        public T this[int x, int y]
        {
            get
            {
                return Data[x, y];
            }
            set
            {
                Data[x, y] = value;
            }
        }
        public T GetCell(int x, int y)
        {
            return Data[x, y];
        }
        public void SetCell(int x, int y, T Data)
        {
            this.Data[x, y] = Data;
        }

        public T this[Point p]
        {
            get
            {
                return Data[p.X, p.Y];
            }
            set
            {
                Data[p.X, p.Y] = value;
            }
        }
        public T GetCell(Point p)
        {
            return Data[p.X, p.Y];
        }
        public void SetCell(Point p, T Data)
        {
            this.Data[p.X, p.Y] = Data;
        }

        internal MapSegment(Size Size)
        {
            // Size.Width becomes the first array dimension and Size.Height the second.
            Data = new T[Size.Width, Size.Height];
        }
    }
}
