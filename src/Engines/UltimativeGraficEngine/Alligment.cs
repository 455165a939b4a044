namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// Horizontal alligment of a text, Left is the default
    /// </summary>
    public enum HorizontalAlligment
    {
        Left = 0,
        Middle,
        Right
    }

    /// <summary>
    /// Vertical alligment of a text, Top is the default
    /// </summary>
    public enum VerticalAlligment
    {
        Top = 0,
        Middle,
        Bottom
    }
}
