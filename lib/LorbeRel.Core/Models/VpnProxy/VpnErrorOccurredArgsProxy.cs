using System;
using Newtonsoft.Json;

namespace LorbeRel.Core.Models.VpnProxy
{
    public class VpnErrorOccurredArgsProxy
    {
        public VpnErrorOccurredArgsProxy(VpnErrorProxy error, VpnConnectionProxy connection, VpnStateProxy state)
            : this(error, connection, state, TimeSpan.Zero, string.Empty, string.Empty)
        {
        }

        [JsonConstructor]
        public VpnErrorOccurredArgsProxy(VpnErrorProxy error, VpnConnectionProxy connection, VpnStateProxy state,
            TimeSpan durationSinceLastStateChange, string vpnProviderVersion, string log)
        {
            Error = error;
            Connection = connection;
            State = state;
            DurationSinceLastStateChange = durationSinceLastStateChange;
            VpnProviderVersion = vpnProviderVersion;
            Log = log;
        }

        public VpnErrorProxy Error { get; set; }

        public VpnConnectionProxy Connection { get; set; }

        public VpnStateProxy State { get; set; }

        public TimeSpan DurationSinceLastStateChange { get; set; }

        public string VpnProviderVersion { get; set; }

        public bool LeakFixInProgress { get; set; }

        public string Log { get; set; }

        public string InnerError { get; set; }
    }
}
