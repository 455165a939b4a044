/*
 * Loads an options file. Each line goes through LineParser: a group header starts a new current
 * group, and any other line goes into the current group's Options. Lines before the first header
 * belong to the main group, which is always Groups[0]. StringFormatter quotes names that the
 * parsers would otherwise read differently, and reads such quoted names back.
 */
using System;
using System.IO;

namespace UseFullFunctions.Integration.Options
{
    /// <summary>
    /// Loads the groups of an options file
    /// </summary>
    public class OptionsLoader
    {
        /// <summary>
        /// The groups of the file, the main group first
        /// </summary>
        public OptionsGroupCollection Groups { get; private set; }
        /// <summary>
        /// The group at the given index; 0 is the main group
        /// </summary>
        public OptionsGroup this[int index] { get => Groups[index]; }

        /// <summary>
        /// Loads the given file
        /// </summary>
        /// <param name="filePath">The path of the file</param>
        /// <param name="ignoreInvalidLines">If true, lines that cannot be parsed are left out; otherwise the parser's exception is passed on</param>
        public OptionsLoader(string filePath, bool ignoreInvalidLines)
        {
            Groups = new OptionsGroupCollection();
            OptionsGroup current = new OptionsGroup(true);
            Groups.Groups.Add(current);
            LineParser parser = new LineParser();
            using (StreamReader reader = new StreamReader(filePath))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    OptionsStreamPart part;
                    try
                    {
                        part = parser.Parse(line);
                    }
                    catch (Exception) when (ignoreInvalidLines)
                    {
                        continue;
                    }
                    if (part is OptionsGroup)
                    {
                        current = part as OptionsGroup;
                        Groups.Groups.Add(current);
                    }
                    else
                        current.Options.Add(part);
                }
            }
        }
    }
    /// <summary>
    /// Writes names so that the parsers read them back unchanged
    /// </summary>
    public static class StringFormatter
    {
        /// <summary>
        /// Returns a name unchanged if the parsers read it back as it is; otherwise quotes it, with each '"' written as \"
        /// </summary>
        /// <param name="name">The name of a key or group</param>
        /// <returns>The name as it can be written to a file</returns>
        public static string ValidateNameString(string name)
        {
            // '=' ends a key name and '(' a group name; a leading '#' or '[' makes the line a
            // comment or a header, and a leading '"' a quoted name.
            if (name.IndexOfAny(new char[] { '=', '(', '"' }) == -1 && !name.StartsWith("#") && !name.StartsWith("["))
                return name;
            return "\"" + name.Replace("\"", "\\\"") + "\"";
        }
        /// <summary>
        /// Reads back a name quoted by <see cref="ValidateNameString(string)"/>
        /// </summary>
        /// <param name="name">The quoted name, quotes included</param>
        /// <returns>The name without quotes, with each \" turned back into '"'</returns>
        public static string ResolveValidationName(string name)
        {
            return name.Substring(1, name.Length - 2).Replace("\\\"", "\"");
        }
    }
}
