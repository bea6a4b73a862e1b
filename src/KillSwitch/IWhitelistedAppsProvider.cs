using System.Collections.Generic;

namespace LorbeRel.Service.KillSwitch
{
    /// <summary>
    /// Provides a list with whitelisted apps.
    /// </summary>
    public interface IWhitelistedAppsProvider
    {
        /// <summary>
        /// Returns a list with whitelisted apps.
        /// </summary>
        /// <returns>List of application file paths.</returns>
        IEnumerable<string> GetWhitelistedApps();
    }
}
