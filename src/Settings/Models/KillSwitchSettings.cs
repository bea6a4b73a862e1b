/*
 * Holds immutable kill switch settings: an enabled flag and a list of apps copied from the input
 * sequence; Default is disabled with an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorbeRel.Service.Settings.Models
{
    public class KillSwitchSettings
    {
        public KillSwitchSettings(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public KillSwitchSettings(bool isEnabled,
            IEnumerable<AppInfo> apps) : this(isEnabled)
        {
            // ToList makes a new list, so later changes to the caller's collection do not reach
            // Apps.
            Apps = apps.ToList();
        }

        public static KillSwitchSettings Default { get; } = new KillSwitchSettings(false);

        public bool IsEnabled { get; }
        public IReadOnlyList<AppInfo> Apps { get; } = new List<AppInfo>();
    }
}
