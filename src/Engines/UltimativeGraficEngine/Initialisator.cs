/*
 * Builds engine objects and wires them into their owners: segments are registered in
 * MainGraphic.Segments under their token, and layers are appended to a segment's layer list. Each
 * new layer takes the owner's current layer count as its number, so numbers follow insertion
 * order. The NewBoxLayer variants build a layer holding a half-transparent black background cell
 * followed by a Box. Some variants also fill the box content or hand the layer back through an out
 * parameter.
 */
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Boxes;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// <para>Contains basic useful functions to create everything that's inside Ultimative Grafic Engine.</para>
    /// </summary>
    public class Initialisator
    {
        #region Constructor
        /// <summary>
        /// Internal constructor, so instances can only be created inside this assembly.
        /// </summary>
        internal Initialisator()
        {
            
        }
        #endregion

        #region Public Created Functions
        /// <summary>
        /// Creates a new Segment.
        /// </summary>
        /// <param name="KeyToken">The Tocken to Access it.</param>
        /// <returns>The Created Segment.</returns>
        public Segment NewSegment(object KeyToken)
        {
            Segment seg = new Segment(KeyToken);
            MainGraphic.Segments.Add(KeyToken, seg);
            return seg;
        }

        public Layer NewLayer(Segment Owner)
        {
            // The number is read before the add, so a segment that already has three layers gives
            // the new one number 3.
            Layer l = new Layer(Owner.Layer.Count);
            Owner.Layer.Add(l);
            return l;
        }

        public Layer NewLayer(Segment Owner, params Cell[] Cells)
        {
            Layer l = new Layer(Owner.Layer.Count);
            Owner.Layer.Add(l);
            // The given cells are appended in the order passed, after the layer is already
            // attached to the segment.
            l.Cells.AddRange(Cells);
            return l;
        }

        public Box NewBoxLayer(Segment Owner, VisualOptions boxOptions, VisualOptions contentOptions)
        {
            //Create New Layer.
            Layer l = new Layer(Owner.Layer.Count);
            Owner.Layer.Add(l);
            //Create Background for Box.
            Cell c = l.Add(new Cell(new VisualOptions(PointF.Empty, new SizeF(1, 1), true, PointF.Empty, new SizeF(1600, 900))));
            // Alpha 128 of 255 makes the background roughly half-transparent black.
            c.Ground.SetStyle(CellGroundStyle.SingleColor, Color.FromArgb(128, Color.Black));
            //Create And Return Box.
            Box b = new Box(boxOptions, l, contentOptions);
            // The box is added after the background cell. Layer draws cells in list order and
            // tests mouse input from last to first, so the box is painted over the background and
            // gets mouse events before it.
            l.Add(b);
            return b;
        }

        public Box NewBoxLayer(Segment Owner, VisualOptions boxOptions, VisualOptions contentOptions, out Layer layer)
        {
            //Create New Layer.
            Layer l = layer = new Layer(Owner.Layer.Count);
            Owner.Layer.Add(l);
            //Create Background for Box.
            Cell c = l.Add(new Cell(new VisualOptions(PointF.Empty, new SizeF(1, 1), true, PointF.Empty, new SizeF(1600, 900))));
            c.Ground.SetStyle(CellGroundStyle.SingleColor, Color.FromArgb(128, Color.Black));
            //Create And Return Box.
            Box b = new Box(boxOptions, l, contentOptions);
            l.Add(b);
            return b;
        }

        public Box NewBoxLayer(Segment Owner, VisualOptions boxOptions, VisualOptions contentOptions, params SubElement[] contentElements)
        {
            //Create New Layer.
            Layer l = new Layer(Owner.Layer.Count);
            Owner.Layer.Add(l);
            //Create Background for Box.
            Cell c = l.Add(new Cell(new VisualOptions(PointF.Empty, new SizeF(1, 1), true, PointF.Empty, new SizeF(1600, 900))));
            c.Ground.SetStyle(CellGroundStyle.SingleColor, Color.FromArgb(128, Color.Black));
            //Create And Return Box.
            Box b = new Box(boxOptions, l, contentOptions);
            // Content elements are placed in the box before the box joins the layer.
            b.Content.SubElements.AddRange(contentElements);
            l.Add(b);
            return b;
        }

        public Box NewBoxLayer(Segment Owner, VisualOptions boxOptions, VisualOptions contentOptions, out Layer layer, params SubElement[] contentElements)
        {
            //Create New Layer.
            Layer l = layer = new Layer(Owner.Layer.Count);
            Owner.Layer.Add(l);
            //Create Background for Box.
            Cell c = l.Add(new Cell(new VisualOptions(PointF.Empty, new SizeF(1, 1), true, PointF.Empty, new SizeF(1600, 900))));
            c.Ground.SetStyle(CellGroundStyle.SingleColor, Color.FromArgb(128, Color.Black));
            //Create And Return Box.
            Box b = new Box(boxOptions, l, contentOptions);
            b.Content.SubElements.AddRange(contentElements);
            l.Add(b);
            return b;
        }
        #endregion

    }
}
