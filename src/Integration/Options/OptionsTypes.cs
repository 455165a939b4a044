/*
 * Defines the group and blank-line entries, plus the parsers that turn one line of a settings file
 * into an entry. LineParser looks at the line's first character and hands the line to MetaParser
 * ('#'), GroupParser ('['), EmptyParser (blank) or KeyParser (anything else). GroupParser reuses
 * KeyParser for the attributes inside a header's parentheses. OptionsGroup.ToStreamString writes a
 * header back in the same bracket, parenthesis and semicolon shape, followed by its options one
 * per line.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace UseFullFunctions.Integration.Options
{
    /// <summary>
    /// Represents an option definition as a group title and attributes
    /// </summary>
    public class OptionsGroup : OptionsStreamPart
    {
        /// <summary>
        /// The name of the group
        /// </summary>
        private string name;
        /// <summary>
        /// The name of the group
        /// </summary>
        public string Name { get => name; set { if (ReferenceEquals(value, null)) throw new ArgumentNullException("Name"); name = value; } }
        /// <summary>
        /// A collection keeping track of all the raw key values found inside the group
        /// </summary>
        private OptionsCollection options;
        /// <summary>
        /// A collection keeping track of all the raw key values found inside the group
        /// </summary>
        public OptionsCollection Options { get => options; private set => options = value; }
        /// <summary>
        /// Keeps track of all raw key/value attributes that are queryed when the group is parsed
        /// </summary>
        private OptionsCollection attributes;
        /// <summary>
        /// Keeps track of all raw key/value attributes that are queryed when the group is parsed
        /// </summary>
        public OptionsCollection Attributes { get => attributes; private set => attributes = value; }

        /// <summary>
        /// Standard constructor to create a new group
        /// </summary>
        public OptionsGroup()
        {
            // Assigning through the Name property runs its null check, and every constructor does
            // this, so a group never holds a null name.
            Name = "Unnamed Group";
            Options = new OptionsCollection(true);
            Attributes = new OptionsCollection(false);
        }
        /// <summary>
        /// Standard constructor for creating a Options Group with a given name
        /// </summary>
        /// <param name="name">The name of the Option group</param>
        public OptionsGroup(string name)
        {
            Name = name;
            Options = new OptionsCollection(true);
            Attributes = new OptionsCollection(false);
        }
        /// <summary>
        /// An internal constructor designed for identifying the main group
        /// </summary>
        internal OptionsGroup(bool main)
        {
            Name = main ? "Main Group" : "Unnamed Group";
            Options = new OptionsCollection(true);
            // The main group gets no Attributes collection. ToStreamString relies on this null to
            // leave out the bracketed header, so the main group's options are written as bare
            // lines.
            Attributes = main ? null : new OptionsCollection(false);
        }
        /// <summary>
        /// Creates a string that can be written to a data stream
        /// </summary>
        /// <returns>A stream entry string</returns>
        public string ToStreamString()
        {
            StringBuilder sb = new StringBuilder();
            // For example, a group named Net with attributes a and b writes [Net(a;b)], with each
            // attribute in its own stream form, when ValidateNameString leaves Net unchanged. With
            // no attributes the parentheses are left out, giving [Net].
            if (Attributes != null)
            {
                sb.Append("[");
                sb.Append(StringFormatter.ValidateNameString(Name));
                if (Attributes.Count > 0)
                {
                    sb.Append("(");
                    for (int i = 0; i < Attributes.Count; i++)
                    {
                        sb.Append(Attributes[i].ToStreamString());
                        // The separator goes only between attributes, so no trailing ';' is
                        // written; GroupParser splits on the same unescaped ';'.
                        if (i < Attributes.Count - 1)
                            sb.Append(';');
                    }
                    sb.Append(")");
                }
                sb.Append("]");
            }
            for (int i = 0; i < Options.Count; i++)
            {
                // A line break comes before each option, except the first option of a header-less
                // group. As a result the text never ends with a line break, and a main group with
                // no options returns an empty string.
                if (Attributes != null || i > 0)
                    sb.AppendLine();
                sb.Append(Options[i].ToStreamString());
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// Represents an empty spaces entry for a .ocef file
    /// </summary>
    public class OptionsEmpty : OptionsStreamPart
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public OptionsEmpty() { }
        /// <summary>
        /// Returns an empty string, no matter what
        /// </summary>
        /// <returns>An empty string</returns>
        public string ToStreamString()
        {
            return "";
        }
    }
    /// <summary>
    /// Parses the meta stream parts of a .ocef file
    /// </summary>
    internal class MetaParser : OptionStringParser<OptionsMeta>, OptionStringParser<object>
    {
        /// <summary>
        /// Removes the meta indicator tag and defines the meta text based on what is found inside the source
        /// </summary>
        /// <param name="source">The string that contains the meta data</param>
        /// <returns>An OptionsMeta stream part parsed from the source string</returns>
        public OptionsMeta Parse(string source)
        {
            StringBuilder sb = new StringBuilder(source);
            // Drops the first character, the '#' that LineParser dispatched on, and then the
            // spaces after it. Only ' ' is stripped, so a tab after '#' stays in the text; for
            // example, "#  note" becomes "note".
            sb.Remove(0, 1);
            while (sb.Length > 0 && sb[0] == ' ')
                sb.Remove(0, 1);
            return new OptionsMeta(sb.ToString());
        }
        /// <summary>
        /// Explicit implementation for the object-typed parser interface that LineParser calls
        /// through; it returns the same OptionsMeta typed as object.
        /// </summary>
        object OptionParser<string, object>.Parse(string source)
        {
            return Parse(source);
        }
    }
    /// <summary>
    /// Parses the empty tags from a stream of a .ocef file
    /// </summary>
    internal class EmptyParser : OptionStringParser<OptionsEmpty>, OptionStringParser<object>
    {
        /// <summary>
        /// Even though propably not necessary, this function creates the empty part right away
        /// </summary>
        /// <param name="source">The string that is parsed and should contain all whitespaces</param>
        /// <returns>An OptionsEmtpy stream part instance</returns>
        public OptionsEmpty Parse(string source)
        {
            // The source is ignored, so a line of spaces or tabs becomes an empty entry and is
            // written back as an empty string.
            return new OptionsEmpty();
        }
        object OptionParser<string, object>.Parse(string source)
        {
            return Parse(source);
        }
    }
    /// <summary>
    /// Parses the option keys from the stream of a .ocef file
    /// </summary>
    internal class KeyParser : OptionStringParser<OptionsKey>, OptionStringParser<object>
    {
        /// <summary>
        /// Parses the given key string into the corresponding OptionsKey class
        /// </summary>
        /// <param name="source">The string which needs to be parsed</param>
        /// <returns>A parsed OptionsKey class instance</returns>
        public OptionsKey Parse(string source)
        {
            string name = "";
            string value = "";
            // A name that starts with a double quote is scanned for its closing quote, skipping
            // quotes that are preceded by a backslash.
            if (source.StartsWith("\""))
            {
                int i = 1;
                for (; i < source.Length - 1; i++)
                    if (source[i] == '"' && source[i - 1] != '\\')
                        break;
                // Steps past the closing quote, which must be followed directly by '='. For "a
                // b"=1 the loop breaks at index 4, i becomes 5 and source[5] is '=', so the quoted
                // part goes to ResolveValidationName and the value is 1. Without a closing quote,
                // i reaches source.Length and reading source[i] throws.
                i++;
                if (source[i] != '=')
                    throw new InvalidDataException();
                name = StringFormatter.ResolveValidationName(source.Remove(i));
                value = source.Substring(i + 1);
            }
            else
            {
                // An unquoted name ends at the first '=', and everything after it, further '='
                // included, is the value: size=10=x gives name size and value 10=x. Neither part
                // is trimmed, and a line with no '=' makes Remove(-1) throw.
                int i = source.IndexOf('=');
                name = source.Remove(i);
                value = source.Substring(i + 1);
            }
            return new OptionsKey(name, value, true); 
        }
        object OptionParser<string, object>.Parse(string source)
        {
            return Parse(source);
        }
    }
    /// <summary>
    /// Parses the option groups from stream parts
    /// </summary>
    internal class GroupParser : OptionStringParser<OptionsGroup>, OptionStringParser<object>
    {
        /// <summary>
        /// Strips the name from the given source, parses all the options that should exist within the group and returns all parsed options as new OptionsGroup object
        /// </summary>
        /// <param name="source">The string which needs to be parsed</param>
        /// <returns>A newly created OptionsGroup instance from a string</returns>
        public OptionsGroup Parse(string source)
        {
            string name = "";
            List<OptionsKey> attributes = new List<OptionsKey>();
            // Strips the first and last characters, the '[' and ']' of the header. The last
            // character is not checked, so whatever it is gets dropped.
            source = source.Substring(1, source.Length - 2);
            if (source.StartsWith("\""))
            {
                int i = 1;
                for (; i < source.Length - 1; i++)
                    if (source[i] == '"' && source[i - 1] != '\\')
                        break;
                i++;
                name = StringFormatter.ResolveValidationName(source.Substring(0, i));
                source = source.Substring(Math.Min(i + 1, source.Length));
            }
            else
            {
                // Without a quoted name, the name runs up to the first '('. If there is no '(',
                // the whole text is the name and no attributes are read. For example, Net(a=1;b=2)
                // gives the name Net and leaves a=1;b=2) for the attribute step.
                int i = source.IndexOf('(');
                if (i == -1)
                {
                    name = source;
                    source = "";
                }
                else
                {
                    name = source.Remove(i);
                    source = source.Substring(i + 1);
                }
            }
            if (source != "")
            {
                // Drops the closing ')' so that only the attribute list remains, for example
                // a=1;b=2.
                source = source.Substring(0, source.Length - 1);
                KeyParser kp = new KeyParser();
                for (int i = 0; i < source.Length; i++)
                {
                    // Splits on each ';' that is not preceded by a backslash. After an attribute
                    // is parsed, the text is cut past the separator and i is reset to -1, so after
                    // the loop's increment the scan restarts at index 0 of the shorter string. For
                    // a=1;b=2 this parses a=1 and then continues on b=2.
                    if (source[i] == ';' && (i == 0 || source[i - 1] != '\\'))
                    {
                        // An empty attribute, as in a=1;;b=2, adds nothing, like a trailing ';'.
                        if (i > 0)
                            attributes.Add(kp.Parse(source.Remove(i)));
                        source = source.Substring(i + 1);
                        i = -1;
                    }
                }
                // The text after the last separator is the final attribute. A trailing ';' leaves
                // an empty string, so nothing extra is added.
                if (source != "")
                    attributes.Add(kp.Parse(source));
            }
            // Only the header is filled in here: the attributes go into the new group's
            // Attributes, and its Options stay empty.
            OptionsGroup og = new OptionsGroup(name);
            attributes.ForEach(ok => og.Attributes.Add(ok));
            return og;
        }
        object OptionParser<string, object>.Parse(string source)
        {
            return Parse(source);
        }
    }
    /// <summary>
    /// Parses a stream part into the correct part type based on the first character of the string
    /// </summary>
    internal class LineParser : OptionStringParser<OptionsStreamPart>
    {
        /// <summary>
        /// Checks the first character of a string and returns a stream part based on the findings; ex. '#' -> returns OptionsMeta
        /// </summary>
        /// <param name="source">The string which needs to be parsed</param>
        /// <returns>An OptionsStreamPart derived instance</returns>
        public OptionsStreamPart Parse(string source)
        {
            OptionStringParser<object> osp;
            // The checks run in this order, so a line that starts with '#' or '[' is never treated
            // as blank or as a key. A line with spaces before '#' is not whitespace-only, so it
            // goes to KeyParser.
            if (source.StartsWith("#"))
                osp = new MetaParser();
            else if (source.StartsWith("["))
                osp = new GroupParser();
            else if (String.IsNullOrWhiteSpace(source))
                osp = new EmptyParser();
            else
                osp = new KeyParser();
            // A new parser is created for every line. The result is cast with as, so a result that
            // is not an OptionsStreamPart comes back as null instead of throwing.
            return osp.Parse(source) as OptionsStreamPart;
        }
    }
}
