// Stand-in for the libtelio meshnet device model; only mapped to and from the service's device contract.
namespace Liberation.Vpn.Meshnet.Models
{
    public class MeshnetDevice
    {
    }
}
