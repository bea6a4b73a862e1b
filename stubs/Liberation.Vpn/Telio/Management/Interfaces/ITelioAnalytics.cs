// Stand-in for the libtelio TelioAnalytics contract; registered only, the service calls none of it.
namespace Liberation.Vpn.Telio.Management.Interfaces
{
    public interface ITelioAnalytics
    {
    }
}
