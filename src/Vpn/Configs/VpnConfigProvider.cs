/*
 * Selects the IVpnConfig registered for a VPN technology, by enum value or by name. The string
 * overload parses the name case-insensitively and delegates to the enum overload. Both throw
 * ArgumentException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melranex.Logging;
using LorbeRel.Core.Interfaces.Vpn;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Core.Vpn;
using LorbeRel.Resources.Properties;

namespace LorbeRel.Service.Vpn.Configs
{
    public class VpnConfigProvider : IVpnConfigProvider
    {
        /// <summary>
        /// Enumerated on every Get call. If several configs report the same technology, the first
        /// one in enumeration order is returned.
        /// </summary>
        private readonly IEnumerable<IVpnConfig> _vpnConfigs;

        public VpnConfigProvider(IEnumerable<IVpnConfig> vpnConfigs)
        {
            _vpnConfigs = vpnConfigs;
        }

        public IVpnConfig Get(VpnTechnology vpnTechnology)
        {
            var vpnConfig = _vpnConfigs.FirstOrDefault(c => c.VpnTechnology == vpnTechnology);

            if (vpnConfig is null)
            {
                // The technology name is passed as the ArgumentException's paramName argument, not
                // as part of its message.
                throw new ArgumentException("Cannot resolve VpnConfig", vpnTechnology.ToString());
            }

            return vpnConfig;
        }

        public IVpnConfig Get(string vpnTechnologyDescription)
        {
            // The parse ignores case, so "openvpn" resolves like "OpenVpn". Enum.TryParse also
            // accepts numeric strings, which then fail in Get(VpnTechnology) if no config matches.
            if (Enum.TryParse(vpnTechnologyDescription, true, out VpnTechnology vpnTechnology))
            {
                return Get(vpnTechnology);
            }

            throw new ArgumentException("Cannot resolve VpnConfig", vpnTechnologyDescription);
        }
    }
}
