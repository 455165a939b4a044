namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    /// <summary>
    /// Handler for the map's cell mouse events, with the map position under the pointer.
    /// </summary>
    public delegate void MouseOnCellHandler(MapPos pos, MouseEvents e);
}
