// Stand-in for the libtelio TelioConnector contract; registered only, the service calls none of it.
namespace Liberation.Vpn.Telio.Management.Interfaces
{
    public interface ITelioConnector
    {
    }
}
