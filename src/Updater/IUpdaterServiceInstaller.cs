using System.Threading.Tasks;

namespace LorbeRel.Service.Updater
{
    /// <summary>
    /// Installs the updater service.
    /// </summary>
    public interface IUpdaterServiceInstaller
    {
        /// <summary>
        /// Starts Updater installation
        /// </summary>
        /// <returns>Installation task.</returns>
        Task Install();
    }
}
