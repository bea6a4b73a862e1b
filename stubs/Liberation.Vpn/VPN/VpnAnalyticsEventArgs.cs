// Stand-in for the VPN tunnel engine's analytics event arguments and their kinds.
using System;

namespace Liberation.Vpn.VPN
{
    public enum LiberationVpnAnalyticsEventType
    {
        DnsExceededChunks
    }

    public class VpnAnalyticsEventArgs : EventArgs
    {
        public VpnAnalyticsEventArgs(LiberationVpnAnalyticsEventType analyticsType, string value)
        {
            AnalyticsType = analyticsType;
            Value = value;
        }

        public LiberationVpnAnalyticsEventType AnalyticsType { get; }

        public string Value { get; }
    }
}
