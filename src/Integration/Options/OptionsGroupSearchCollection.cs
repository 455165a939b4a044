/*
 * Narrows a list of option groups in place through chained filters. Every method makes one
 * RemoveAll call on the inherited Groups, using a predicate of the form include XOR test. With
 * include true the matching groups are kept, and with include false they are removed. Each method
 * then returns this, so a call works on whatever the earlier calls left. The value overloads of
 * FilterAttribute all turn the wanted value into text through a throwaway OptionsKey and compare
 * it with the ValueText of the attribute that FindName returns.
 */
namespace UseFullFunctions.Integration.Options
{
    /// <summary>
    /// Represents a collection of option groups from an existing configuration file.
    /// </summary>
    public class OptionsGroupSearchCollection : OptionsGroupCollection
    {
        /// <summary>
        /// Internal, so code outside the assembly cannot create an empty instance and only gets one
        /// from members that build it.
        /// </summary>
        internal OptionsGroupSearchCollection() { }

        /// <summary>
        /// Filters out all groups that don't have options or all those that do.
        /// </summary>
        /// <param name="include">If true, removes all non-empty groups; otherwise, removes all empty groups</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterEmpty(bool include)
        {
            // In C# == binds tighter than ^, so this reads include ^ (Count == 0). With include
            // true, an empty group gives true ^ true = false and stays, and a group with one
            // option gives true ^ false = true and is removed; include false swaps both outcomes.
            Groups.RemoveAll(og => include ^ og.Options.Count == 0);
            // Returning the same instance lets filters chain, as in
            // FilterEmpty(false).FilterName("Net", true), with each call removing from what the
            // previous one kept.
            return this;
        }
        /// <summary>
        /// Filters out all groups whose name does not match the specified name or all those whose name does.
        /// </summary>
        /// <param name="name">The name of the group</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not match the specified name, otherwise removes all those with the specified name.</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterName(string name, bool include)
        {
            // String == is ordinal and case-sensitive, so "net" does not match a group named
            // "Net". Include true keeps only groups named exactly name, and include false drops
            // exactly those.
            Groups.RemoveAll(og => include ^ og.Name == name);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute with the specified name or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that don't have an attribute with the specified name, otherwise removes all groups that have an attribute with the specified name</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, bool include)
        {
            // A group counts as having the attribute when FindName returns anything non-null. The
            // attribute's value is not looked at, so any value keeps the group when include is
            // true.
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name) != null);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, byte value, bool include)
        {
            // The wanted byte becomes text through an OptionsKey built only for this call. This
            // runs once, before RemoveAll, so the conversion is not repeated for every group.
            string valueText = new OptionsKey(name, value).ValueText;
            // ?. gives null when the group has no attribute of that name, and null == valueText is
            // false for a non-null valueText. Such a group therefore counts as not matching: it is
            // removed when include is true and kept when include is false.
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, short value, bool include)
        {
            // A short is matched on text only. The group matches when its attribute's ValueText
            // equals this string exactly, so a stored attribute with a different text form of the
            // same number does not match.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, int value, bool include)
        {
            // An integer literal such as 5 binds to this int overload under C# overload
            // resolution. To reach another numeric overload, pass a typed variable, a cast or a
            // suffix such as 5L.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, long value, bool include)
        {
            // Chosen for long values and for literals with an L suffix. The matching rule is the
            // same as in the other overloads; only the OptionsKey constructor that produces the
            // text differs.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, sbyte value, bool include)
        {
            // There is no implicit conversion between sbyte and byte, so a signed byte argument
            // always lands here and never in the byte overload.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, ushort value, bool include)
        {
            // A char argument does not come here even though char converts implicitly to ushort,
            // because the exact char overload is the better match.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, uint value, bool include)
        {
            // A uint literal needs the U suffix, as in 7U; a plain 7 goes to the int overload.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, ulong value, bool include)
        {
            // Reached by ulong values and UL-suffixed literals. Values above long's range can only
            // be searched through this overload.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, float value, bool include)
        {
            // A float literal needs the F suffix, as in 1.5F; a plain 1.5 is a double and goes to
            // the double overload.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, double value, bool include)
        {
            // Floating values are compared as text, not with a numeric tolerance. A match needs
            // the stored ValueText to be exactly the text this OptionsKey produces.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, decimal value, bool include)
        {
            // Decimal literals need the M suffix, as in 2.50M. The text compared is whatever this
            // OptionsKey yields for that decimal, and it is compared exactly.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, char value, bool include)
        {
            // A single-character argument such as 'x' binds here rather than to the string
            // overload, so it is converted through the char form of OptionsKey.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, string value, bool include)
        {
            // A null literal passed as the value resolves to this overload, because string is more
            // specific than object. The byte[] overload is not a candidate there, since it takes
            // four arguments.
            string valueText = new OptionsKey(name, value).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="enumValue">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, object enumValue, bool include)
        {
            // Every value with no dedicated overload ends up here, including enum values and types
            // such as bool. How the boxed value becomes text is left entirely to this OptionsKey
            // constructor.
            string valueText = new OptionsKey(name, enumValue).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that do not have an attribute that matches the name and value or all groups that do.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <param name="include">If true, removes all <see cref="OptionsGroup"/>s that do not have an attribute that matches the name and value, otherwise removes all groups that have an attribute that matches the name and value</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection FilterAttribute(string name, byte[] value, BinaryParseOption option, bool include)
        {
            // The option goes into the OptionsKey together with the bytes, so the text compared is
            // the one produced for that option. The bytes themselves are never compared directly.
            string valueText = new OptionsKey(name, value, option).ValueText;
            Groups.RemoveAll(og => include ^ og.Attributes?.FindName(name)?.ValueText == valueText);
            return this;
        }
        /// <summary>
        /// Filters out all groups that match the lambda predicate or all those that don't
        /// </summary>
        /// <param name="match">A lambda that describes the predicate for the includment/excludment</param>
        /// <param name="include">If true, excludes every group that doesn't match the given lambda, otherwise excludes all groups that match it</param>
        /// <returns>The reference to this <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection Filter(System.Predicate<OptionsGroup> match, bool include)
        {
            // match is called once for each group. Include true removes the groups for which it
            // returns false, and include false removes those for which it returns true.
            Groups.RemoveAll(og => include ^ match(og));
            return this;
        }
    }
}
