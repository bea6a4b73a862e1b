/*
 * Refreshes every injected cached template every six hours, starting when the after-startup hooks
 * run. Updates run one at a time, and a failing update is logged without stopping the rest.
 */
using System;
using System.Threading.Tasks;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.PeriodicTasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Service.Vpn.ConfigTemplate.Update
{
    public class OpenVpnConfigTemplatesUpdateTimer : IAfterStartup
    {
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromHours(6);
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly IPeriodicTaskFactory _periodicTaskFactory;
        private readonly FileBackedCachedOpenVpnConfigTemplate[] _templates;
        /// <summary>
        /// Set in OnAfterStartup and null until then.
        /// </summary>
        private IPeriodicTask _periodicTask;

        public OpenVpnConfigTemplatesUpdateTimer(IPeriodicTaskFactory periodicTaskFactory, FileBackedCachedOpenVpnConfigTemplate[] templates)
        {
            _periodicTaskFactory = periodicTaskFactory;
            _templates = templates;
        }

        public Task OnAfterStartup()
        {
            _periodicTask = _periodicTaskFactory.Create(UpdateInterval);
            _periodicTask.Start(UpdateTemplates, scheduleStartImmediately: true);

            return Task.CompletedTask;
        }

        private async Task UpdateTemplates()
        {
            // The updates are sequential, so a slow refresh delays the templates after it.
            foreach (var template in _templates)
            {
                try
                {
                    await template.Update();
                }
                catch (Exception e)
                {
                    // The cache keeps its previous entry; the next connect or period tries again.
                    _log.Warn($"Failed to update an OpenVPN config template: {e.Message}");
                }
            }
        }
    }
}
