// Stand-in for the VPN tunnel engine's reconnect-on-error event arguments and their error kind.
using System;

namespace Liberation.Vpn.VPN
{
    public enum VpnReconnectErrorType
    {
        Generic
    }

    public class VpnReconnectOnErrorOccurredEventArgs : EventArgs
    {
        public VpnReconnectOnErrorOccurredEventArgs(string errorText, VpnReconnectErrorType vpnReconnectErrorType)
        {
            ErrorText = errorText;
            VpnReconnectErrorType = vpnReconnectErrorType;
        }

        public string ErrorText { get; }

        public VpnReconnectErrorType VpnReconnectErrorType { get; }
    }
}
