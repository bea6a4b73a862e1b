using LorbeRel.Core.Models.NetworkAdapter;

namespace LorbeRel.Service.NetworkAdapter
{
    /// <summary>
    /// Class to get the main network adapter information.
    /// </summary>
    public interface IMainNetworkAdapterInformationRepository
    {
        /// <summary>
        /// Gets and updates the main network adapter information 
        /// </summary>
        /// <returns>The main network adapter information</returns>
        NetworkAdapterInformation GetAndUpdateMainNetworkAdapterInformation();
    }
}
