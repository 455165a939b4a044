namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// How a <see cref="CellGround"/> fills its area
    /// </summary>
    public enum CellGroundStyle
    {
        None,
        SingleColor,
        Texture
    }
}
