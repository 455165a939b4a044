/*
 * Base for updaters of image resources. Subclasses decide when a slot is valid and how to refresh
 * it, and Convert loads an image from a file path for them.
 */
using System;
using Image=UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Image;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Ressources
{
    public abstract class BitmapRessourceUpdate : RessourceUpdater<Image>
    {
        public abstract bool IsValid(Ressources.RessourceSlot<Image> slot);

        public abstract void Validate(Ressources.RessourceSlot<Graphic.Image> slot);

        public Image Convert(string path)
        {
            return MainGraphic.Manager.CreateImage(path);
        }
    }
}
