/*
 * Holds a cell's background style with one parameter and paints that background into a rectangle.
 * Draw branches on Style and then on the parameter's runtime type: SingleColor takes a Color, a
 * SmartPin looked up in StaticRessources.Colors, or a Brush. Texture takes an Image, a SmartPin
 * looked up in StaticRessources.Images, or a Brush. Brushes built from colors or images come from
 * MainGraphic.Manager and are cached next to the value they were made from. Later draws reuse that
 * brush until the value differs under !=.
 */
using System;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;
using Brush = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Brush;
using Image = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Image;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    [NormalCellSetter(typeof(CellGroundSetter))]
    public class CellGround
    {
        /// <summary>
        /// Selects the branch in Draw; None, or any style other than SingleColor or Texture, paints
        /// nothing.
        /// </summary>
        public CellGroundStyle Style = CellGroundStyle.None;
        /// <summary>
        /// Kept dynamic so Draw can hand it straight to CreateBrush and FillRectangle overloads;
        /// null or an unmatched type paints nothing.
        /// </summary>
        public dynamic StyleParameter = null;
        /// <summary>
        /// Cached brush for both SingleColor branches, paired with BufferedColor and disposed when
        /// replaced.
        /// </summary>
        private Brush BufferedBrush = null;
        /// <summary>
        /// Cached texture brush, paired with BufferedImage and disposed when replaced.
        /// </summary>
        private Brush BufferedImageBrush = null;
        private Image BufferedImage = null;
        private Color BufferedColor = Color.Empty;
        internal CellGround() { }
        
        /// <summary>
        /// Copies only style and parameter, so the target's cached brushes stay its own and are
        /// checked against the new parameter on its next Draw.
        /// </summary>
        public void Clone(CellGround target)
        {
            target.Style = Style;
            target.StyleParameter = StyleParameter;
        }
        public static CellGround Create(CellGroundStyle Style, Object param)
        {
            return new CellGround() { Style = Style, StyleParameter = param };
        }
        public void SetStyle(CellGroundStyle Style, object StyleParameter)
        {
            this.Style = Style;
            this.StyleParameter = StyleParameter;
        }
        
        internal void Draw(Graphics g, VisualOptions Options)
        {
            // Options.Location and Options.Size give the rectangle's corner and extent.
            Draw(g, Options.Location, Options.Size);
        }
        internal void Draw(Graphics g, PointF Offset, SizeF Size)
        {
            switch (Style)
            {

                case CellGroundStyle.SingleColor:
                    if (StyleParameter is System.Drawing.Color)
                    {
                        // For example, drawing Red twice builds one brush; switching to Blue
                        // disposes the Red brush and builds a Blue one.
                        if (BufferedBrush == null || BufferedColor != StyleParameter)
                        {
                            if (BufferedBrush!=null)
                                BufferedBrush.Dispose();
                            BufferedBrush = MainGraphic.Manager.CreateBrush(StyleParameter);
                            BufferedColor = StyleParameter;
                        }
                        g.FillRectangle(BufferedBrush, new RectangleF(Offset,Size));
                        break;
                    }
                    if (StyleParameter is UseFullFunctions.Engines.UltimativeGraficEngine.Ressources.SmartPin)
                    {
                        // The pin is resolved on every draw, so a changed table entry is detected
                        // by the comparison below.
                        dynamic Color = StaticRessources.Colors.GetEntry(StyleParameter).Data;
                        if (BufferedBrush == null || BufferedColor != Color)
                        {
                            if (BufferedBrush != null)
                                BufferedBrush.Dispose();
                            BufferedBrush = MainGraphic.Manager.CreateBrush(Color);
                            BufferedColor = Color;
                        }
                        g.FillRectangle(BufferedBrush, new RectangleF(Offset, Size));
                        break;
                    }
                    if (StyleParameter is Brush)
                    {
                        // A caller-supplied brush is used as is and is never cached or disposed
                        // here.
                        g.FillRectangle(StyleParameter, new RectangleF(Offset, Size));
                        break;
                    }
                    break;
                case CellGroundStyle.Texture:
                     if (StyleParameter is Image)
                    {
                        // Same cache check as for colors, keyed on the image value.
                        if (BufferedImageBrush == null  || BufferedImage!=StyleParameter)
                        {
                            if (BufferedImageBrush!=null)
                                BufferedImageBrush.Dispose();
                            BufferedImageBrush = MainGraphic.Manager.CreateBrush(StyleParameter);
                            BufferedImage=StyleParameter;
                        }
                        g.FillRectangle(BufferedImageBrush, new RectangleF(Offset, Size));
                        break;
                    }
                    if (StyleParameter is  UseFullFunctions.Engines.UltimativeGraficEngine.Ressources.SmartPin)
                    {
                       // Resolved each draw, like the color pin, so a changed image entry replaces
                       // the cached brush.
                       dynamic image=StaticRessources.Images.GetEntry(StyleParameter).Data;
                        if (BufferedImageBrush == null  || BufferedImage!=image)
                        {
                            if (BufferedImageBrush!=null)
                                BufferedImageBrush.Dispose();
                            BufferedImageBrush = MainGraphic.Manager.CreateBrush(image);
                            BufferedImage=image;
                        }
                        g.FillRectangle(BufferedImageBrush, new RectangleF(Offset, Size));
                        break;
                    }
                    if (StyleParameter is Brush)
                    {
                        // As with colors, a passed brush stays owned by the caller.
                        g.FillRectangle(StyleParameter, new RectangleF(Offset, Size));
                        break;
                    }
                    break;
            }
        }
    }
}
