// Stand-in for the libtelio MeshnetConnector contract; registered only, the service calls none of it.
namespace Liberation.Vpn.Telio.Meshnet.Interfaces
{
    public interface IMeshnetConnector
    {
    }
}
