// Stand-in for the libtelio MeshnetConnector; registered only, the service calls none of it.
using Liberation.Vpn.Telio.Meshnet.Interfaces;

namespace Liberation.Vpn.Telio.Meshnet
{
    public class MeshnetConnector : IMeshnetConnector
    {
    }
}
