using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Boxes.Events
{
    /// <summary>
    /// Called when a <see cref="BoxTitelButton"/> is clicked, with the point inside the button
    /// </summary>
    public delegate void BoxTitelButtonClicked(PointF p);
}
