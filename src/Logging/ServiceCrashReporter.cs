/*
 * Supplies extra entries for the service's crash reports: the in-memory log cache and the RAM
 * usage reported for the current process. The RAM query is awaited, so the dictionary is built
 * only after it completes, and a failure there faults GetAdditionalInfo.
 */
using Melranex.Logging;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Errors;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorbeRel.Service.Logging
{
    public class ServiceCrashReporter : IMandatoryAdditionalInfoProvider
    {
        private readonly IProcessInformationService _processInformation;

        public ServiceCrashReporter(IProcessInformationService processInformation)
        {
            _processInformation = processInformation;
        }

        public async Task<Dictionary<string, object>> GetAdditionalInfo()
        {
            return new Dictionary<string, object>
            {
                ["LogsFromService"] = LogProvider.GetAppLoggingCache(),
                ["RAM usage"] = await _processInformation.GetRamUsageWithCurrentProcess()
            };
        }
    }
}
