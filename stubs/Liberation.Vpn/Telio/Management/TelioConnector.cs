// Stand-in for the libtelio TelioConnector; registered only, the service calls none of it.
using Liberation.Vpn.Telio.Management.Interfaces;

namespace Liberation.Vpn.Telio.Management
{
    public class TelioConnector : ITelioConnector
    {
    }
}
