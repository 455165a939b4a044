/*
 * Abstract image with a size and a source path that can be drawn into through GetGraphics. Its
 * options setter loads an image from a configuration group, either from the resource table or from
 * a file.
 */
using System.Drawing;
using System.Text;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
using UseFullFunctions.Integration.Options;
using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
    [NormalCellSetter(typeof(Image.ImageSetter))]
    public abstract class Image : GraphicElement
    {
        public Image(GraphicsManager manager)
            : base(manager)
        {
            AutoDispose = false;
        }

        public abstract Vector2 Size { get; }

        public float Width { get { return Size.X; } }
        public float Height { get { return Size.Y; } }

        public abstract string Path { get; }

        /// <summary>
        /// Delegates to the manager. In GDI+ the native surface is cached per image.
        /// </summary>
        public Graphics GetGraphics()
        {
            return Manager.CreateGraphics(this);
        }

        public class ImageSetter : NormalCellSetter
        {
            /// <summary>
            /// Looks up prefix plus Pin first, then prefix plus Path, and returns null when neither
            /// key exists. With the prefix Back, BackPin wins over BackPath.
            /// </summary>
            public override object SetData(string prefix, OptionsSearchCollection group, object data)
            {
                OptionsKey key;
                if ((key = group.FindName(prefix + "Pin")) != null)
                {
                    return Ressources.StaticRessources.Images.GetEntry(NormalCellLoader.CreateSmartPin(key)).Data;
                }
                else if ((key = group.FindName(prefix + "Path")) != null)
                {
                    // The image is loaded anew through the main manager each time instead of being
                    // taken from the resource table.
                    return MainGraphic.Manager.CreateImage(key.GetString());
                }
                else
                    return null;
            }
        }
    }
}
