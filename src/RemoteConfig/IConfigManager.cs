using System.Threading.Tasks;

namespace LorbeRel.Service.RemoteConfig
{
    /// <summary>
    /// Provides functionality for remote configuration
    /// </summary>
    public interface IConfigManager
    {
        /// <summary>
        /// Gets the value of given key.
        /// Returns default value if remote config is disabled, remote value retrieval fails or remote value is not set.
        /// </summary>
        /// <param name="key">The key to search for.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>String containing Config value</returns>
        Task<string> GetValue(string key, string defaultValue);
    }
}
