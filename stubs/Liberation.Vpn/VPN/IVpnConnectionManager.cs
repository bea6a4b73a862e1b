// Stand-in for the VPN tunnel engine's connection manager contract.
using System;
using System.Threading.Tasks;

namespace Liberation.Vpn.VPN
{
    public interface IVpnConnectionManager
    {
        event EventHandler<VpnStatusChangedEventArgs> StatusChanged;

        event EventHandler<VpnErrorOccurredEventArgs> ErrorOccurred;

        event EventHandler<VpnAnalyticsEventArgs> AnalyticsEventRaised;

        VpnStatus VpnStatus { get; }

        Task Connect(VpnConnection connection);

        Task Disconnect();
    }
}
