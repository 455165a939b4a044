namespace UseFullFunctions.Engines.BinaryMapper
{
    /// <summary>
    /// The kinds of content a value holds
    /// </summary>
    public enum CollectionLengthDescription
    {
        Enumerable,
        Fields,
        Properties
    }
}
