namespace UseFullFunctions.Engines.UltimativeGraficEngine.Loading
{
    /// <summary>
    /// Loads a ressource of type T from a file
    /// </summary>
    public interface RessourceLoader<T>
    {
        T Load(string filePath);
    }

    /// <summary>
    /// Is told by the SegmentLoaderSystem about the segment with SegmentKey, each of its
    /// cells, and the end of loading
    /// </summary>
    public interface iSegementWorker
    {
        object SegmentKey { get; }

        void LoadSegment(Segment segment);

        void LoadCell(Cell cell, SegmentLoader.CellLoadOptions options);

        void LoadFinish();
    }
}
