namespace UseFullFunctions.Engines.BinaryMapper
{
    /// <summary>
    /// Fills a collection of type T with loaded items
    /// </summary>
    public interface IEnumerableFiller<T>
    {
        T FillEnumerable(T enumerable, object[] data);
    }
}
