/*
 * The lists behind a group and a loaded file. OptionsCollection holds the stream parts of a group
 * (its lines, or the keys of its header) and reads key values with defaults; OptionsGroupCollection
 * holds the groups of a file. GetSearch copies the list into a search collection, so its filters
 * remove entries from the copy and never from the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UseFullFunctions.Integration.Options
{
    /// <summary>
    /// Represents a list of <see cref="OptionsStreamPart"/>s, the options or the attributes of a group
    /// </summary>
    public class OptionsCollection : IEnumerable<OptionsStreamPart>
    {
        /// <summary>
        /// If false, the collection holds keys only, as the attributes of a group header do
        /// </summary>
        private bool allParts;
        /// <summary>
        /// The parts of the collection
        /// </summary>
        protected internal List<OptionsStreamPart> StreamParts { get; private set; }
        /// <summary>
        /// The number of parts
        /// </summary>
        public int Count { get => StreamParts.Count; }
        /// <summary>
        /// The part at the given index
        /// </summary>
        public OptionsStreamPart this[int index] { get => StreamParts[index]; }

        /// <summary>
        /// Creates an empty collection
        /// </summary>
        /// <param name="allParts">If true, any part (key, meta or empty line) can be added; otherwise only keys, as in a group header</param>
        public OptionsCollection(bool allParts)
        {
            this.allParts = allParts;
            StreamParts = new List<OptionsStreamPart>();
        }
        /// <summary>
        /// Adds a part at the end
        /// </summary>
        /// <param name="part">The part to add</param>
        public void Add(OptionsStreamPart part)
        {
            if (!allParts && !(part is OptionsKey))
                throw new ArgumentException("Only keys can be added to this collection", "part");
            StreamParts.Add(part);
        }
        /// <summary>
        /// Finds the first key with the given name
        /// </summary>
        /// <param name="name">The name of the key</param>
        /// <returns>The key, or null if there is none</returns>
        public OptionsKey FindName(string name)
        {
            return StreamParts.Find(osp => osp is OptionsKey && (osp as OptionsKey).Name == name) as OptionsKey;
        }
        /// <summary>
        /// Creates a search over the same parts, whose filters leave this collection unchanged
        /// </summary>
        /// <returns>A new <see cref="OptionsSearchCollection"/></returns>
        public OptionsSearchCollection GetSearch()
        {
            OptionsSearchCollection search = new OptionsSearchCollection();
            search.StreamParts.AddRange(StreamParts);
            return search;
        }
        /// <summary>Reads a text value, or returns defaultValue when the key is missing</summary>
        public string GetString(string name, string defaultValue) { return Get(name, defaultValue, ok => ok.GetString()); }
        /// <summary>Reads a bool value, or returns defaultValue when the key is missing</summary>
        public bool GetBool(string name, bool defaultValue) { return Get(name, defaultValue, ok => ok.GetBool()); }
        /// <summary>Reads an int value, or returns defaultValue when the key is missing</summary>
        public int GetInt32(string name, int defaultValue) { return Get(name, defaultValue, ok => ok.GetInt32()); }
        /// <summary>Reads a float value, or returns defaultValue when the key is missing</summary>
        public float GetFloat(string name, float defaultValue) { return Get(name, defaultValue, ok => ok.GetFloat()); }
        /// <summary>Reads an enum value, or returns defaultValue when the key is missing</summary>
        public T GetEnum<T>(string name, T defaultValue) { return Get(name, defaultValue, ok => ok.GetEnum<T>()); }
        /// <summary>
        /// Reads the value of the first key with the given name through read, or returns defaultValue when there is no such key
        /// </summary>
        private T Get<T>(string name, T defaultValue, Func<OptionsKey, T> read)
        {
            OptionsKey key = FindName(name);
            return key == null ? defaultValue : read(key);
        }
        /// <summary>
        /// Returns an enumerator over the parts
        /// </summary>
        public IEnumerator<OptionsStreamPart> GetEnumerator()
        {
            return StreamParts.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
    /// <summary>
    /// Represents the list of <see cref="OptionsGroup"/>s of a file
    /// </summary>
    public class OptionsGroupCollection : IEnumerable<OptionsGroup>
    {
        /// <summary>
        /// The groups of the collection
        /// </summary>
        protected internal List<OptionsGroup> Groups { get; private set; }
        /// <summary>
        /// The number of groups
        /// </summary>
        public int Count { get => Groups.Count; }
        /// <summary>
        /// The group at the given index
        /// </summary>
        public OptionsGroup this[int index] { get => Groups[index]; }

        /// <summary>
        /// Creates an empty collection
        /// </summary>
        internal OptionsGroupCollection()
        {
            Groups = new List<OptionsGroup>();
        }
        /// <summary>
        /// Creates a search over the same groups, whose filters leave this collection unchanged
        /// </summary>
        /// <returns>A new <see cref="OptionsGroupSearchCollection"/></returns>
        public OptionsGroupSearchCollection GetSearch()
        {
            OptionsGroupSearchCollection search = new OptionsGroupSearchCollection();
            search.Groups.AddRange(Groups);
            return search;
        }
        /// <summary>
        /// Returns an enumerator over the groups
        /// </summary>
        public IEnumerator<OptionsGroup> GetEnumerator()
        {
            return Groups.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
