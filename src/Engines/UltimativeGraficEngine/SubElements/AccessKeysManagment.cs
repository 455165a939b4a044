/*
 * Keeps one process-wide registry, a static dictionary from string keys to sub-elements, which any
 * code can fill, query and empty through these static methods.
 */
using System.Collections.Generic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// Verwaltet SubElemente, die über einen Schlüssel erreichbar sind
    /// </summary>
    public static class AccessKeysManagment
    {
        internal static Dictionary<string, SubElement> dict = new Dictionary<string, SubElement>();

        public static bool Remove(string key)
        {
            return dict.Remove(key);
        }

        public static void Add(string key, SubElement element)
        {
            // Throws ArgumentException when the key is already present; nothing is overwritten.
            dict.Add(key, element);
        }

        public static void Add<T>(string key, T element) where T : SubElement
        {
            dict.Add(key, element);
        }

        public static bool Contains(string key)
        {
            return dict.ContainsKey(key);
        }

        public static SubElement Get(string key)
        {
            // Throws KeyNotFoundException for an unknown key; check Contains first.
            return dict[key];
        }

        public static T Get<T>(string key) where T : SubElement
        {
            // The as cast yields null when the stored element is not a T, but an unknown key still
            // throws.
            return dict[key] as T;
        }
    }
}
