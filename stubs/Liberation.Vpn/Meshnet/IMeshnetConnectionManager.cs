// Stand-in for the libtelio meshnet connection manager contract.
using System;
using System.Threading.Tasks;
using Liberation.Vpn.Meshnet.Models;

namespace Liberation.Vpn.Meshnet
{
    public interface IMeshnetConnectionManager
    {
        event EventHandler<MeshnetErrorOccurredEventArgs> ErrorOccurred;

        event EventHandler<MeshnetPeerStatusArgs> PeerStatusChanged;

        Task<MeshnetKeyPair> GenerateKeys();

        Task<MeshnetLibraryStatus> Enable(string privateKey);

        Task<MeshnetLibraryStatus> Disable(bool isExitNodeConnected);

        Task<MeshnetLibraryStatus> Setup(string configuration, string deviceIp, string[] dnsHosts);

        Task<MeshnetLibraryState> GetMeshnetState();
    }
}
