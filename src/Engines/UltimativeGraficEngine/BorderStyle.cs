using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Integration.Options;
using Pen = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Pen;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// Kinds of borders
    /// </summary>
    public enum BorderStyleType
    {
        None,
        LinearBound
    }

    /// <summary>
    /// The border drawn around a sub element; without a type set no border is drawn
    /// </summary>
    [NormalCellSetter(typeof(BorderStyleSetter))]
    public class BorderStyle
    {
        public BorderStyleType Type = BorderStyleType.None;
        public object Parameter = null;
        /// <summary>
        /// Built on the first draw, so clones and templates hold no pen of their own
        /// </summary>
        private Pen BufferedPen = null;

        /// <summary>
        /// Parameter of <see cref="BorderStyleType.LinearBound"/>: a line of one color and width
        /// </summary>
        public class LinearBoundParam
        {
            public Color Color;
            public float Width;

            public LinearBoundParam(Color color, float width)
            {
                Color = color;
                Width = width;
            }
        }

        /// <summary>
        /// Only type and parameter are copied, like <see cref="CellGround.Clone"/>
        /// </summary>
        public void Clone(BorderStyle target)
        {
            target.SetType(Type, Parameter);
        }

        public void SetType(BorderStyleType type, object param)
        {
            Type = type;
            Parameter = param;
            if (BufferedPen != null)
                BufferedPen.Dispose();
            BufferedPen = null;
        }

        public void Draw(Graphic.Graphics g, PointF location, SizeF size)
        {
            LinearBoundParam lb = Parameter as LinearBoundParam;
            if (Type != BorderStyleType.LinearBound || lb == null)
                return;
            if (BufferedPen == null)
                BufferedPen = MainGraphic.Manager.CreatePen(lb.Color, lb.Width);
            // The line lies inside the element, whose clip would cut off the right and bottom edge.
            g.DrawRectangle(BufferedPen, new RectangleF(location, size - new SizeF(lb.Width, lb.Width)));
        }
    }

    /// <summary>
    /// Reads Type, Color and Width for one BorderStyle
    /// </summary>
    class BorderStyleSetter : NormalCellSetter
    {
        public override object SetData(string prefix, OptionsSearchCollection group, object data)
        {
            BorderStyle bs = data as BorderStyle;
            BorderStyleType type = group.GetEnum<BorderStyleType>(prefix + "Type", bs.Type);
            OptionsKey ok = group.FindName(prefix + "Color");
            bs.SetType(type, new BorderStyle.LinearBoundParam(ok == null ? Color.Black : NormalCellLoader.LoadColor(ok.GetString()), group.GetFloat(prefix + "Width", 1)));
            return bs;
        }
    }
}
