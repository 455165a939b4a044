/*
 * Process-wide resource managers for images, strings and colours, created when the class is first
 * used. Destroy disposes all three. The properties keep returning those same instances afterwards,
 * because the fields are never replaced.
 */
namespace UseFullFunctions.Engines.UltimativeGraficEngine.Ressources
{
    public static class StaticRessources
    {
        private static RessourceManager<Graphic.Image> images = new RessourceManager<Graphic.Image>();
        public static RessourceManager<Graphic.Image> Images
        {
            get
            {
                return images;
            }
        }

        private static RessourceManager<string> strings = new RessourceManager<string>();
        public static RessourceManager<string> Strings
        {
            get
            {
                return strings;
            }
        }

        private static RessourceManager<System.Drawing.Color> colors = new RessourceManager<System.Drawing.Color>();
        public static RessourceManager<System.Drawing.Color> Colors
        {
            get
            {
                return colors;
            }
        }

        public static void Destroy()
        {
            images.Dispose();
            strings.Dispose();
            colors.Dispose();
        }
    }
}
