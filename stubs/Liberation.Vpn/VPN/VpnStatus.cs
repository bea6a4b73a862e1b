// Stand-in for the VPN tunnel engine's status snapshot.
namespace Liberation.Vpn.VPN
{
    public class VpnStatus
    {
        public VpnStatus(VpnState state, VpnConnection connection, bool isReconnecting, AssignedIpInformation assignedIpInformation)
        {
            State = state;
            Connection = connection;
            IsReconnecting = isReconnecting;
            AssignedIpInformation = assignedIpInformation;
        }

        public VpnState State { get; }

        public bool IsReconnecting { get; }

        public bool HasConnectionValue => Connection != null;

        public VpnConnection Connection { get; }

        public AssignedIpInformation AssignedIpInformation { get; }
    }
}
