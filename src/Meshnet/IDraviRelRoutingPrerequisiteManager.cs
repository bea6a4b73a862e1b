/*
 * Exposes one parameterless cleanup step that takes no arguments and returns nothing.
 */
namespace LorbeRel.Service.Meshnet
{
    public interface IDraviRelRoutingPrerequisiteManager
    {
        void ExecutePrerequisiteCleanup();
    }
}
