// Stand-in for the libtelio TelioAnalytics; registered only, the service calls none of it.
using Liberation.Vpn.Telio.Management.Interfaces;

namespace Liberation.Vpn.Telio.Management
{
    public class TelioAnalytics : ITelioAnalytics
    {
    }
}
