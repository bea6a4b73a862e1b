/*
 * Kill switch settings for IPC; Applications starts as an empty list, not null.
 */
using System.Collections.Generic;

namespace LorbeRel.ServiceProxy.Settings
{
    public class KillSwitchSettingsProxy
    {
        public bool Enabled { get; set; }

        public List<AppInfoProxy> Applications { get; set; } = new List<AppInfoProxy>();
    }
}
