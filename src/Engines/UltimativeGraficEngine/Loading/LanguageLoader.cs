/*
 * Loads a language file through OptionsLoader into a LanguageData. The first options group
 * supplies the language key and name, with fallback values when they are absent. Each key in the
 * groups returned by FilterName("Lang", true) gets a SmartPin parsed from its name. Its value is
 * stored under the pin's two ids and is also written to StaticRessources.Strings.
 */
using System;
using System.Collections.Generic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Loading
{
    public class LanguageLoader : RessourceLoader<LanguageData>
    {
        public LanguageData Load(string filePath)
        {
            LanguageData done = new LanguageData();
            OptionsLoader file = new OptionsLoader(filePath, false);
            // Groups[0] is read unconditionally, so the file needs at least one group.
            done.LanguageKey = file.Groups[0].Options.GetString("LanguageKey", "unknown");
            done.LanguageName = file.Groups[0].Options.GetString("LanguageName", "Unknown Language");
            OptionsGroupSearchCollection groups = file.Groups.GetSearch().FilterName("Lang", true);
            foreach (OptionsGroup current in groups)
            {
                OptionsSearchCollection coll = current.Options.GetSearch().FilterKeys(true);
                foreach (OptionsStreamPart part in coll)
                {
                    OptionsKey key = part as OptionsKey;
                    SmartPin pin = null;
                    try
                    {
                        pin = CreateSmartPin(key.Name);
                    }
                    catch
                    {
                        // An entry whose name does not parse as a pin is skipped instead of
                        // aborting the load.
                        continue;
                    }
                    if (!done.LanguageStrings.ContainsKey(pin.Id1))
                        done.LanguageStrings.Add(pin.Id1, new Dictionary<int, string>());
                    Dictionary<int, string> dict = done.LanguageStrings[pin.Id1];
                    // A pin seen twice keeps the value of its later entry.
                    if (dict.ContainsKey(pin.Id2))
                        dict[pin.Id2] = key.GetString();
                    else
                        dict.Add(pin.Id2, key.GetString());
                    // The text pins of the sub elements read the loaded language from this store.
                    StaticRessources.Strings.AddOrSetEntry(pin, key.GetString(), 0);
                }
            }
            return done;
        }
        internal static SmartPin CreateSmartPin(string pin)
        {
            // Both commas and semicolons separate the ids, so "3,7" and "3;7" both give Id1 3 and
            // Id2 7. A single part is parsed as one ulong, and parts past the second are ignored.
            string[] split = pin.Split(new char[] { ',', ';' });
            if (split.Length == 1) return new SmartPin(ulong.Parse(split[0]));
            return new SmartPin(int.Parse(split[0]), int.Parse(split[1]));
        }
    }
    public class LanguageData
    {
        private string lang;
        private string name;
        /// <summary>
        /// Strings are keyed first by Id1, then by Id2 inside each inner dictionary.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> strings;

        public string LanguageKey 
        {
            get
            {
                return lang;
            }
            internal set 
            {
                lang = value;
            }
        }

        public string LanguageName 
        {
            get
            {
                return name;
            }
            internal set 
            {
                name = value;
            }
        }

        internal LanguageData() 
        {
            LanguageStrings = new Dictionary<int, Dictionary<int, string>>();
        }

        public Dictionary<int, Dictionary<int, string>> LanguageStrings {
            get
            {
                return strings;
            }
            private set 
            {
                strings = value;
            }
        }
    }
}
