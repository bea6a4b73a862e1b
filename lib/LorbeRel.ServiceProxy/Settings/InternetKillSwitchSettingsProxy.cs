/*
 * Internet kill switch settings for IPC; the whitelist starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace LorbeRel.ServiceProxy.Settings
{
    public class InternetKillSwitchSettingsProxy
    {
        public bool Enabled { get; set; }

        public List<string> WhitelistApps { get; set; } = new List<string>();

        public bool FullMode { get; set; }
    }
}
