/*
 * Supplies the fixed list of executables to keep allowed: the OpenVPN binary and this service's
 * own executable, both read from AppConfig on each call. A new list is built every time, so a
 * caller may change the one it gets.
 */
using System.Collections.Generic;
using LorbeRel.Core.Interfaces.Instrumentation;

namespace LorbeRel.Service.KillSwitch
{
    public class WhitelistedAppsProvider : IWhitelistedAppsProvider
    {
        private readonly IEnvironmentFacade _environmentFacade;

        public WhitelistedAppsProvider(IEnvironmentFacade environmentFacade)
        {
            _environmentFacade = environmentFacade;
        }

        public IEnumerable<string> GetWhitelistedApps()
        {
            return new List<string>
            {
                AppConfig.OpenVpnExecutablePath,
                AppConfig.LorbeRelServiceExecutablePath
            };
        }
    }
}
