/*
 * Narrows a list of parsed stream parts in place. Each filter removes entries from the inherited
 * StreamParts using a predicate of the form include XOR test, so include true keeps what passes
 * and include false keeps the rest. Each filter returns this so that calls chain. The type filters
 * use is checks, so subclasses of the tested type count as matches.
 */
namespace UseFullFunctions.Integration.Options
{
    /// <summary>
    /// Represents a collection of <see cref="OptionsStreamPart"/>s from an existing configuration file
    /// </summary>
    public class OptionsSearchCollection : OptionsCollection
    {
        /// <summary>
        /// Passes true to the base, the same flag OptionsGroup gives its Options collection but not
        /// its Attributes.
        /// </summary>
        internal OptionsSearchCollection() : base(true) { }

        /// <summary>
        /// Filters out all meta lines or all other lines
        /// </summary>
        /// <param name="include">If true, removes all non-meta parts; otherwise, removes all meta parts</param>
        /// <returns>The reference to this <see cref="OptionsSearchCollection"/></returns>
        public OptionsSearchCollection FilterMeta(bool include)
        {
            // A type test: include true keeps OptionsMeta parts and anything derived from them,
            // and include false removes them.
            StreamParts.RemoveAll(osp => include ^ osp is OptionsMeta);
            return this;
        }
        /// <summary>
        /// Filters out all stream parts that are not empty lines or all those that are.
        /// </summary>
        /// <param name="include">If true, removes all parts that are not empty lines; otherwise, removes all empty lines</param>
        /// <returns>The reference to this <see cref="OptionsSearchCollection"/></returns>
        public OptionsSearchCollection FilterEmpty(bool include)
        {
            StreamParts.RemoveAll(osp => include ^ osp is OptionsEmpty);
            return this;
        }
        /// <summary>
        /// Filters out all stream parts that are not keys or parts that are.
        /// </summary>
        /// <param name="include">If true, removes all <see cref="OptionsStreamPart"/>s that are not <see cref="OptionsKey"/>s, otherwise removes all <see cref="OptionsKey"/>s</param>
        /// <returns>The reference to this <see cref="OptionsSearchCollection"/></returns>
        public OptionsSearchCollection FilterKeys(bool include)
        {
            StreamParts.RemoveAll(osp => include ^ osp is OptionsKey);
            return this;
        }
        /// <summary>
        /// Filters out all key whose name does not match the provided name
        /// </summary>
        /// <param name="name">The provided name for the keys</param>
        /// <param name="include">If true, filters so that all given keys are not removed; otherwise, filters so that only the given keys are removed</param>
        /// <param name="ignoreOtherTags">If true, ignores all tags that are not keys; otherwise removes all non-key tags</param>
        /// <returns>The reference to this <see cref="OptionsSearchCollection"/></returns>
        public OptionsSearchCollection FilterKeyNames(string name, bool include, bool ignoreOtherTags = true)
        {
            // Key parts are tested by name as include XOR equality, and the name check is ordinal
            // and case-sensitive.
            StreamParts.RemoveAll(osp => {
                if (osp is OptionsKey)
                    return include ^ (osp as OptionsKey).Name == name;
                // A non-key part is removed only when ignoreOtherTags is false, whatever include
                // is. For example, include true with ignoreOtherTags false leaves only the keys
                // named name, while the default true leaves every non-key part in place.
                return !ignoreOtherTags;
            });
            return this;
        }
        /// <summary>
        /// Filters out all stream parts that match the lambda predicate or all those that don't
        /// </summary>
        /// <param name="match">A lambda that describes the predicate for the includment/excludment</param>
        /// <param name="include">If true, excludes every part that doesn't match the given lambda, otherwise excludes all parts that match it</param>
        /// <returns>The reference to this <see cref="OptionsSearchCollection"/></returns>
        public OptionsSearchCollection Filter(System.Predicate<OptionsStreamPart> match, bool include)
        {
            // Include true keeps exactly the parts for which match returns true.
            StreamParts.RemoveAll(osp => include ^ match(osp));
            return this;
        }
    }
}
