/*
 * Collects all service settings in one mutable object. Each instance starts with the shared
 * Default objects of the three feature settings, an empty periodic-task time map, data sending
 * allowed, and a null update channel and device id.
 */
using System;
using System.Collections.Generic;

namespace LorbeRel.Service.Settings.Models
{
    public class ServiceSettings
    {
        public KillSwitchSettings KillSwitchSettings { get; set; } = KillSwitchSettings.Default;
        public InternetKillSwitchSettings InternetKillSwitchSettings { get; set; } = InternetKillSwitchSettings.Default;
        public SplitTunnelingSettings SplitTunnelingSettings { get; set; } = SplitTunnelingSettings.Default;
        public IDictionary<Guid, DateTime> PeriodicTasksTimes { get; set; } = new Dictionary<Guid, DateTime>();
        public bool IsLocalNetworkBlockEnabled { get; set; }
        public bool CanSendAnonymousData { get; set; } = true;
        public string UpdateChannel { get; set; }
        public string DeviceId { get; set; }
        public bool AllowIncomingConnection { get; set; }
    }
}
