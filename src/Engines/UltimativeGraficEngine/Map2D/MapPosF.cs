/*
 * A floating point map position made of a segment coordinate and a cell offset inside that
 * segment, where the offset may carry a fraction. Optimize splits the offset into whole cells and
 * a fractional remainder. MapPos normalises the whole cells into the segment grid, and the
 * remainder is then added back. DistSize measures the distance in cells between two positions.
 * Trunc, Ceiling and Round convert back to whole-cell MapPos values.
 */
using System;
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    public struct MapPosF
    {
        public Point SegmentPos;
        public PointF CellPos;

        public MapPosF(Point SegmentPos, PointF CellPos)
        {
            this.SegmentPos = SegmentPos;
            this.CellPos = CellPos;
        }

        public void Optimize(Size SegmentSize)
        {
            // Rounds down, as MapPos.Optimize does, so the fraction kept lies in [0, 1): a cell of
            // -1.5 keeps 0.5 and a cell of -0.5 moves into the previous segment.
            Point intcp = new Point((int)Math.Floor(CellPos.X), (int)Math.Floor(CellPos.Y));
            // The remainder is set aside because MapPos holds only whole cells. Only the integer
            // part is carried across segment borders, and the remainder is added back afterwards.
            PointF fr = CellPos - new SizeF(intcp);
            MapPos cp = new MapPos(SegmentPos, intcp);
            cp.Optimize(SegmentSize);
            SegmentPos = cp.SegmentPos;
            CellPos = (PointF)cp.CellPos + new SizeF(fr);
        }

        /// <summary>
        /// Returns p2 minus p1 in cells. With segments 16 wide, p1 at segment 0 cell 15.5 and p2 at
        /// segment 1 cell 0.5 give 1*16 + (0.5 - 15.5) = 1. The inputs need not be optimised,
        /// because the segment part is scaled and added linearly.
        /// </summary>
        public static SizeF DistSize(MapPosF p1, MapPosF p2, Size SegmentSize)
        {
            float width = 0;
            float height = 0;

            width += (p2.SegmentPos.X - p1.SegmentPos.X) * SegmentSize.Width;
            height += (p2.SegmentPos.Y - p1.SegmentPos.Y) * SegmentSize.Height;

            width += p2.CellPos.X - p1.CellPos.X;
            height += p2.CellPos.Y - p1.CellPos.Y;

            return new SizeF(width, height);
        }

        /// <summary>
        /// Compares exact float values. Two positions that name the same spot but split it
        /// differently between segment and cell are unequal, and so are positions that differ only
        /// by rounding error.
        /// </summary>
        public static bool operator ==(MapPosF mp1, MapPosF mp2)
        {
            return mp1.SegmentPos == mp2.SegmentPos
                && mp1.CellPos == mp2.CellPos;
        }
        public static bool operator !=(MapPosF mp1, MapPosF mp2)
        {
            return !(mp1 == mp2);
        }
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public MapPos Trunc()
        {
            return new MapPos(SegmentPos, Point.Truncate(CellPos));
        }
        public MapPos Ceiling()
        {
            return new MapPos(SegmentPos, Point.Ceiling(CellPos));
        }
        public MapPos Round()
        {
            return new MapPos(SegmentPos, Point.Round(CellPos));
        }

        /// <summary>
        /// Rounds the cell up, so a cell of 2.1 becomes 3. Use Trunc or Round explicitly for other
        /// rounding.
        /// </summary>
        public static explicit operator MapPos(MapPosF mp)
        {
            return mp.Ceiling();
        }
        public static implicit operator MapPosF(MapPos mp)
        {
            return new MapPosF(mp.SegmentPos, (PointF)mp.CellPos);
        }
    }
}
