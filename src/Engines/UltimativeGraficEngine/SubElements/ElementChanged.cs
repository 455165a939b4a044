namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// Called when the state of a sub element changed (clicked, selected, text)
    /// </summary>
    public delegate void ElementChanged<T>(T sender);

    /// <summary>
    /// Decides whether key may be added to the text of the box
    /// </summary>
    public delegate bool CheckValidChar(TextBox sender, string text, char key);
}
