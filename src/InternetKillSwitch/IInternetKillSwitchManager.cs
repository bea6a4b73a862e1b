using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorbeRel.Service.InternetKillSwitch
{
    /// <summary>
    /// InternetKillSwitch manager
    /// </summary>    
    public interface IInternetKillSwitchManager
    {
        /// <summary>
        /// Disables internet with whitelisted app from external software.
        /// </summary>
        /// <param name="appsToWhitelist">Whitelisted app lists.</param>
        /// <param name="whitelistedInterface">Interface to be whitelisted</param>
        /// <param name="forceUpdateKillSwitch">Should update kill switch if it exists already?</param>
        /// <param name="disableAllowIncomingConnection">Should disable allow incoming connections?</param>
        Task DisableInternet(IEnumerable<string> appsToWhitelist, string whitelistedInterface, bool forceUpdateKillSwitch, bool disableAllowIncomingConnection);

        /// <summary>
        /// Enables internet connection.
        /// </summary>
        void EnableInternet();
    }
}
