// Stand-in for the VPN tunnel engine's connection request.
namespace Liberation.Vpn.VPN
{
    public class VpnConnection
    {
        public VpnConnection(string configPath, string userName, string password, string connectionVpnType)
        {
            ConfigPath = configPath;
            UserName = userName;
            Password = password;
            ConnectionVpnType = connectionVpnType;
        }

        public string ConfigPath { get; }

        public string UserName { get; }

        public string Password { get; }

        public string ConnectionVpnType { get; }

        public string[] DnsHosts { get; set; }

        public object Tag { get; set; }

        public bool ExitNodeConnection { get; set; }
    }
}
