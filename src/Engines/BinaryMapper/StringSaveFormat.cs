namespace UseFullFunctions.Engines.BinaryMapper
{
    /// <summary>
    /// The System.Text.Encoding used to save and load strings
    /// </summary>
    public enum StringSaveFormat
    {
        Default,
        ASCII,
        BigEndianUnicode,
        Unicode,
        UTF32,
        UTF7,
        UTF8
    }
}
