using UseFullFunctions.Maths.Vector;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Boxes.Events;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Boxes
{
    /// <summary>
    /// Bassicaly just sets the <see cref="BoxTitelButton.Text"/> to X, <see cref="BoxTitelButton.Ground"/>
    /// to <see cref="Color.Red"/>, <see cref="BoxTitelButton.Font"/> to center allignment with <see cref="Color.White"/>
    /// and constructor, that takes a <see cref="BoxTitelButtonClicked"/> delegate.. which is mapped
    /// to <see cref="BoxTitelButton.Clicked"/>
    /// </summary>
    public class BoxTitelButtonClose : BoxTitelButton
    {
        /// <summary>
        /// Constructor, sets the <see cref="BoxTitelButton.Text"/> to X, <see cref="BoxTitelButton.Ground"/>
        /// to <see cref="Color.Red"/>, <see cref="BoxTitelButton.Font"/> to center allignment with <see cref="Color.White"/>
        /// </summary>
        public BoxTitelButtonClose() : base()
        {
            Text = "X";
            Ground.SetStyle(CellGroundStyle.SingleColor, Color.Red);
            Border.SetType(BorderStyleType.LinearBound, new BorderStyle.LinearBoundParam(Color.White, 1));
            Font.SetAlligment(HorizontalAlligment.Middle, VerticalAlligment.Middle);
            Font.Color = Color.White;
            Size = new SizeF(30, 20);
        }

        /// <summary>
        /// Constructor that sets the <see cref="BoxTitelButton.Text"/> to X, <see cref="BoxTitelButton.Ground"/>
        /// to <see cref="Color.Red"/> with Border <see cref="Color.White"/> 1 width,
        /// <see cref="BoxTitelButton.Font"/> to center allignment with <see cref="Color.White"/>
        /// and maps the given <see cref="BoxTitelButtonClicked"/> delegate to .<see cref="BoxTitelButton.Clicked"/>
        /// </summary>
        /// <param name="clickedEvent"></param>
        public BoxTitelButtonClose(BoxTitelButtonClicked clickedEvent) : this()
        {
            // The parameterless constructor has already applied this styling; only the
            // subscription below adds anything.
            Text = "X";
            Ground.SetStyle(CellGroundStyle.SingleColor, Color.Red);
            Border.SetType(BorderStyleType.LinearBound, new BorderStyle.LinearBoundParam(Color.White, 1));
            Font.SetAlligment(HorizontalAlligment.Middle, VerticalAlligment.Middle);
            Font.Color = Color.White;
            Size = new SizeF(30, 20);
            // Null is allowed here and adds no handler.
            Clicked += clickedEvent;
        }
    }
}
