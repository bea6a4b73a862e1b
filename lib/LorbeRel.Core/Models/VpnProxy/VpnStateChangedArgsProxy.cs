using System;

namespace LorbeRel.Core.Models.VpnProxy
{
    public class VpnStateChangedArgsProxy
    {
        public VpnStateChangedArgsProxy(VpnStateProxy state, bool isReconnecting, VpnConnectionProxy connection,
            TimeSpan durationSinceLastStateChange, string vpnProviderVersion)
        {
            State = state;
            IsReconnecting = isReconnecting;
            Connection = connection;
            DurationSinceLastStateChange = durationSinceLastStateChange;
            VpnProviderVersion = vpnProviderVersion;
        }

        public VpnStateProxy State { get; set; }

        public bool IsReconnecting { get; set; }

        public VpnConnectionProxy Connection { get; set; }

        public TimeSpan DurationSinceLastStateChange { get; set; }

        public string VpnProviderVersion { get; set; }
    }
}
