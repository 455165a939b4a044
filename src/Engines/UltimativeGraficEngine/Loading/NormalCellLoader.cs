using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Loading
{
    /// <summary>
    /// Loads cells from files
    /// </summary>
    public class NormalCellLoader
    {
        /// <summary>
        /// Reads a color name ("Red") or an html color ("#FF0000")
        /// </summary>
        public static Color LoadColor(string color)
        {
            return ColorTranslator.FromHtml(color);
        }

        /// <summary>
        /// Reads "id1,id2", "id1;id2" or one long id; null for a null key
        /// </summary>
        public static SmartPin CreateSmartPin(OptionsKey key)
        {
            return key == null ? null : LanguageLoader.CreateSmartPin(key.GetString());
        }
    }
}
