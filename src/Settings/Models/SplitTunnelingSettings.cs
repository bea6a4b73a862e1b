/*
 * Holds immutable split tunneling settings: an enabled flag, a mode and a list of apps copied from
 * the input. Default is disabled, in Exclude mode, with an empty list, matching the
 * serviceSplitTunnelingMode default in ServiceConfigurationSection.
 */
using LorbeRel.Core.SplitTunneling;
using System.Collections.Generic;
using System.Linq;

namespace LorbeRel.Service.Settings.Models
{
    public class SplitTunnelingSettings
    {
        public SplitTunnelingSettings(bool splitTunnelingEnabled, ServiceSplitTunnelingMode serviceSplitTunnelingMode)
        {
            SplitTunnelingEnabled = splitTunnelingEnabled;
            ServiceSplitTunnelingMode = serviceSplitTunnelingMode;
        }

        public SplitTunnelingSettings(bool splitTunnelingEnabled, ServiceSplitTunnelingMode serviceSplitTunnelingMode, IEnumerable<AppInfo> apps) : this(splitTunnelingEnabled, serviceSplitTunnelingMode)
        {
            // Replaces the empty list set by the property initializer, which runs in the
            // two-argument constructor this one chains to.
            Apps = apps.ToList();
        }

        public static SplitTunnelingSettings Default { get; } =
            new SplitTunnelingSettings(false, ServiceSplitTunnelingMode.Exclude);

        public bool SplitTunnelingEnabled { get; }
        public ServiceSplitTunnelingMode ServiceSplitTunnelingMode { get; }
        public IReadOnlyList<AppInfo> Apps { get; } = new List<AppInfo>();
    }
}
