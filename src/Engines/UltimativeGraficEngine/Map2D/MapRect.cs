/*
 * An axis-aligned rectangle on the segmented map, stored as two corners. Every construction and
 * every corner assignment runs Optimize. Optimize reorders the coordinates so that pos1 holds the
 * smaller and pos2 the larger value on each axis, comparing segments first and cells only when the
 * segments match. Contains and GetSize rely on that order, and Contains treats both corners as
 * inclusive.
 */
using System;
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    /// <summary>
    /// Repräsentiert ein Rechteck in der Map
    /// </summary>
    public struct MapRect
    {
        private MapPos pos1, pos2;

        public MapPos Pos1
        {
            get { return pos1; }
            // Optimize re-sorts both corners, so the value read back from Pos1 or Pos2 can differ
            // from the one just assigned. This happens, for example, when the new Pos1 lies beyond
            // Pos2 on one axis.
            set
            {
                pos1 = value;
                Optimize();
            }
        }

        public MapPos Pos2
        {
            get { return pos2; }
            set
            {
                pos2 = value;
                Optimize();
            }
        }

        public MapRect(MapPos Pos1, MapPos Pos2)
        {
            pos1 = Pos1;
            pos2 = Pos2;
            Optimize();
        }

        public bool Contains(Point Segment)
        {
            return Pos1.SegmentPos.X <= Segment.X && Segment.X <= Pos2.SegmentPos.X && Pos1.SegmentPos.Y <= Segment.Y && Segment.Y <= Pos2.SegmentPos.Y;
        }
        /// <summary>
        /// Cells are compared only when the position lies in a border segment on that axis; in
        /// segments strictly between the corners, any cell counts. Take Pos1 at segment (0,0) cell
        /// (5,5) and Pos2 at segment (2,0) cell (3,9). Segment (1,0) cell (0,6) is inside, while
        /// segment (0,0) cell (4,6) is not, because 4 &lt; 5.
        /// </summary>
        public bool Contains(MapPos Position)
        {
            if (!Contains(Position.SegmentPos)) return false;
            if (Position.SegmentPos.X == Pos1.SegmentPos.X && Pos1.CellPos.X > Position.CellPos.X) return false;
            if (Position.SegmentPos.X == Pos2.SegmentPos.X && Pos2.CellPos.X < Position.CellPos.X) return false;
            if (Position.SegmentPos.Y == Pos1.SegmentPos.Y && Pos1.CellPos.Y > Position.CellPos.Y) return false;
            if (Position.SegmentPos.Y == Pos2.SegmentPos.Y && Pos2.CellPos.Y < Position.CellPos.Y) return false;
            return true;
        }
        public bool Contains(Point Segment, Point Cell)
        {
            return Contains(new MapPos(Segment, Cell));
        }

        /// <summary>
        /// Sorts each axis on its own, so the result can mix coordinates from both inputs. Corners
        /// at segment (2,0) cell (1,7) and segment (0,3) cell (4,2) become pos1 = segment (0,0)
        /// cell (4,7) and pos2 = segment (2,3) cell (1,2).
        /// </summary>
        public void Optimize()
        {
            int cx1, cx2, cy1, cy2, sx1, sx2, sy1, sy2;

            // When the segments match, the cells decide the order. Equal cells take the else
            // branch, which gives the same values either way.
            if (Pos1.SegmentPos.X == Pos2.SegmentPos.X)
            {
                if (Pos1.CellPos.X < Pos2.CellPos.X)
                {
                    sx1 = Pos1.SegmentPos.X;
                    cx1 = Pos1.CellPos.X;
                    sx2 = Pos2.SegmentPos.X;
                    cx2 = Pos2.CellPos.X;
                }
                else
                {
                    sx1 = Pos2.SegmentPos.X;
                    cx1 = Pos2.CellPos.X;
                    sx2 = Pos1.SegmentPos.X;
                    cx2 = Pos1.CellPos.X;
                }
            }
            else
            {
                if (Pos1.SegmentPos.X < Pos2.SegmentPos.X)
                {
                    sx1 = Pos1.SegmentPos.X;
                    cx1 = Pos1.CellPos.X;
                    sx2 = Pos2.SegmentPos.X;
                    cx2 = Pos2.CellPos.X;
                }
                else
                {
                    sx1 = Pos2.SegmentPos.X;
                    cx1 = Pos2.CellPos.X;
                    sx2 = Pos1.SegmentPos.X;
                    cx2 = Pos1.CellPos.X;
                }
            }

            if (Pos1.SegmentPos.Y == Pos2.SegmentPos.Y)
            {
                if (Pos1.CellPos.Y < Pos2.CellPos.Y)
                {
                    sy1 = Pos1.SegmentPos.Y;
                    cy1 = Pos1.CellPos.Y;
                    sy2 = Pos2.SegmentPos.Y;
                    cy2 = Pos2.CellPos.Y;
                }
                else
                {
                    sy1 = Pos2.SegmentPos.Y;
                    cy1 = Pos2.CellPos.Y;
                    sy2 = Pos1.SegmentPos.Y;
                    cy2 = Pos1.CellPos.Y;
                }
            }
            else
            {
                if (Pos1.SegmentPos.Y < Pos2.SegmentPos.Y)
                {
                    sy1 = Pos1.SegmentPos.Y;
                    cy1 = Pos1.CellPos.Y;
                    sy2 = Pos2.SegmentPos.Y;
                    cy2 = Pos2.CellPos.Y;
                }
                else
                {
                    sy1 = Pos2.SegmentPos.Y;
                    cy1 = Pos2.CellPos.Y;
                    sy2 = Pos1.SegmentPos.Y;
                    cy2 = Pos1.CellPos.Y;
                }
            }

            // Writes the fields rather than the properties, because the setters would call
            // Optimize again.
            pos1 = new MapPos(new Point(sx1, sy1), new Point(cx1, cy1));
            pos2 = new MapPos(new Point(sx2, sy2), new Point(cx2, cy2));
        }

        /// <summary>
        /// Also matches when the corners are swapped, although rectangles built through the
        /// constructor or the setters are already sorted.
        /// </summary>
        public static bool operator ==(MapRect mr1, MapRect mr2)
        {
            return (mr1.pos1 == mr2.pos1 && mr1.Pos2 == mr2.Pos2) || (mr1.pos1 == mr2.pos2 && mr1.Pos2 == mr2.Pos1);
        }
        public static bool operator !=(MapRect mr1, MapRect mr2)
        {
            return !(mr1 == mr2);
        }
        public override bool Equals(object obj)
        {
            if (obj is MapRect)
                return this == (MapRect)obj;
            return base.Equals(obj);
        }

        /// <summary>
        /// MapSize is the segment size in cells, and the result is Pos2 minus Pos1 without adding
        /// one. A rectangle whose corners coincide therefore has size 0, even though Contains
        /// accepts that one cell. With 16-cell segments, cell (2,0) in segment (0,0) to cell (1,3)
        /// in segment (1,0) gives (16 + 1 - 2, 3 - 0) = (15, 3).
        /// </summary>
        public Size GetSize(Size MapSize)
        {
            return new Size((Pos2.SegmentPos.X - Pos1.SegmentPos.X) * MapSize.Width + Pos2.CellPos.X - Pos1.CellPos.X, (Pos2.SegmentPos.Y - Pos1.SegmentPos.Y) * MapSize.Height + Pos2.CellPos.Y - Pos1.CellPos.Y);
        }
    }
}
