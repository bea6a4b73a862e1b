/*
 * Reads and writes registry values: the product's entry under the updater's machine-wide key, and
 * environment variables stored in each user's hive.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.WindowsRegistry;

namespace LorbeRel.Infrastructure.WindowsRegistry
{
    public class WindowsRegistryFacade : IRegistryFacade
    {
        private const string UpdaterProductKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Melranex\Updater\Products\LorbeRel";
        private const string UpdateUrlValue = "UpdateUrl";
        private const string ProductNameValue = "ProductName";

        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public bool IsUpdaterProductRegistered()
        {
            // Registration is judged by a non-empty UpdateUrl string; a missing key or value, or a
            // value that is not a string, counts as not registered.
            return !string.IsNullOrEmpty(Registry.GetValue(UpdaterProductKey, UpdateUrlValue, null) as string);
        }

        public void AddUpdaterProduct(string productName, string updateUrl)
        {
            _log.Info($"Registering {productName} with the updater, update URL {updateUrl}");
            // SetValue creates the key when absent; the URL is written last, so a failure between
            // the two writes leaves the product counted as unregistered.
            Registry.SetValue(UpdaterProductKey, ProductNameValue, productName);
            Registry.SetValue(UpdaterProductKey, UpdateUrlValue, updateUrl);
        }

        // The first user that has the variable set in its environment wins.
        public string GetEnvironmentVariableForUsers(string variableName, IEnumerable<string> windowsUserSids)
        {
            foreach (var sid in windowsUserSids)
            {
                // Each SID names a hive under HKEY_USERS; a missing key, a missing value or a
                // non-string value moves on to the next user.
                if (Registry.GetValue($@"HKEY_USERS\{sid}\Environment", variableName, null) is string value)
                {
                    return value;
                }
            }

            // Null when no user, or an empty SID list, has the variable.
            return null;
        }
    }
}
