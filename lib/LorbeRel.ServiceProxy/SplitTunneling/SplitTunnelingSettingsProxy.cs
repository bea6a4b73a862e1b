/*
 * Split tunneling settings for IPC: whether it is on, the mode, the affected applications and the
 * current running client app. Apps starts as an empty list.
 */
using System.Collections.Generic;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.ServiceProxy.Settings;

namespace LorbeRel.ServiceProxy.SplitTunneling
{
    public class SplitTunnelingSettingsProxy
    {
        public bool SplitTunnelingEnabled { get; set; }

        public ServiceSplitTunnelingMode ServiceSplitTunnelingMode { get; set; }

        public List<AppInfoProxy> Apps { get; set; } = new List<AppInfoProxy>();

        public string CurrentRunningClientApp { get; set; }
    }
}
