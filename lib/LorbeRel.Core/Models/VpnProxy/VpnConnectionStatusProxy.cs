using System;

namespace LorbeRel.Core.Models.VpnProxy
{
    public class VpnConnectionStatusProxy
    {
        public VpnConnectionStatusProxy(VpnConnectionProxy connection, VpnStateProxy state, bool isReconnecting,
            TimeSpan durationSinceLastStateChange)
        {
            Connection = connection;
            State = state;
            IsReconnecting = isReconnecting;
            DurationSinceLastStateChange = durationSinceLastStateChange;
        }

        public VpnConnectionProxy Connection { get; set; }

        public VpnStateProxy State { get; set; }

        public bool IsReconnecting { get; set; }

        public TimeSpan DurationSinceLastStateChange { get; set; }
    }
}
