/*
 * Holds immutable internet kill switch settings: an enabled flag, a full-mode flag and a whitelist
 * copied from the input. Changes produce new instances, as AddWhiteListedApp shows.
 */
using LorbeRel.Shared;
using System.Collections.Generic;
using System.Linq;

namespace LorbeRel.Service.Settings.Models
{
    public class InternetKillSwitchSettings
    {
        public InternetKillSwitchSettings(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public InternetKillSwitchSettings(bool isEnabled, IEnumerable<AppInfo> whitelistApps) : this(isEnabled)
        {
            // The initializer on WhitelistApps runs only in the one-argument constructor; this
            // body then replaces that empty list with a copy of the input.
            WhitelistApps = whitelistApps.ToList();
        }

        public InternetKillSwitchSettings(bool isEnabled, IEnumerable<AppInfo> whitelistApps, bool fullMode) : this(isEnabled, whitelistApps)
        {
            FullMode = fullMode;
        }

        public static InternetKillSwitchSettings Default { get; } = new InternetKillSwitchSettings(false);

        public bool IsEnabled { get; }
        public IReadOnlyList<AppInfo> WhitelistApps { get; } = new List<AppInfo>();
        public bool FullMode { get; }

        public InternetKillSwitchSettings AddWhiteListedApp(AppInfo app)
        {
            // Keeps IsEnabled and FullMode, and leaves this instance as it was.
            return new InternetKillSwitchSettings(IsEnabled, WhitelistApps.ConcatItem(app), FullMode);
        }
    }
}
