/*
 * The shared shapes of the options files: OptionsStreamPart is one line (or one header attribute)
 * that can be written back as text, OptionParser/OptionStringParser are the parser contracts the
 * parsers in OptionsTypes.cs implement, and BinaryParseOption names the text form of byte values.
 */
namespace UseFullFunctions.Integration.Options
{
    /// <summary>
    /// A part of an options file that can be written back to a data stream
    /// </summary>
    public interface OptionsStreamPart
    {
        /// <summary>
        /// Creates a string that can be written to a data stream
        /// </summary>
        /// <returns>A stream entry string</returns>
        string ToStreamString();
    }
    /// <summary>
    /// Parses a source of type TIn into a result of type TOut
    /// </summary>
    internal interface OptionParser<TIn, TOut>
    {
        /// <summary>
        /// Parses the given source
        /// </summary>
        /// <param name="source">The source which needs to be parsed</param>
        /// <returns>The parsed result</returns>
        TOut Parse(TIn source);
    }
    /// <summary>
    /// Parses a string into a result of type T
    /// </summary>
    internal interface OptionStringParser<T> : OptionParser<string, T>
    {
    }
    /// <summary>
    /// The text forms a byte array value can be written in
    /// </summary>
    public enum BinaryParseOption
    {
        /// <summary>
        /// Two hexadecimal digits a byte, for example 0AFF
        /// </summary>
        HexCode
    }
    /// <summary>
    /// Represents a meta (comment) line of a .ocef file
    /// </summary>
    public class OptionsMeta : OptionsStreamPart
    {
        /// <summary>
        /// The text of the comment, without the leading '#'
        /// </summary>
        private string text;

        /// <summary>
        /// Creates a meta line with the given text
        /// </summary>
        /// <param name="text">The text of the comment, without the leading '#'</param>
        public OptionsMeta(string text)
        {
            this.text = text;
        }
        /// <summary>
        /// Creates a string that can be written to a data stream
        /// </summary>
        /// <returns>The text with a leading '#'</returns>
        public string ToStreamString()
        {
            return "#" + text;
        }
    }
}
