using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// One button bit and one kind bit make a mouse event, e.g. Down | Left
    /// </summary>
    [System.Flags]
    public enum MouseEvents
    {
        None = 0,
        Left = 1,
        Middle = 2,
        Right = 4,
        Down = 8,
        Move = 16,
        Up = 32
    }

    /// <summary>
    /// Handles a mouse event at p; returning true marks the event as handled
    /// </summary>
    public delegate bool MouseHandle(Vector2 p, MouseEvents e);

    /// <summary>
    /// Draws on g for the sender (a cell, sub element, sprite or content)
    /// </summary>
    public delegate void DrawingHandle(object sender, Graphic.Graphics g);
}
