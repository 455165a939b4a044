/*
 * Contract a slot uses to check its data and rebuild it when stale.
 */
namespace UseFullFunctions.Engines.UltimativeGraficEngine.Ressources
{
    public interface RessourceUpdater<T>
    {
        bool IsValid(RessourceSlot<T> slot);

        void Validate(RessourceSlot<T> slot);
    }
}
