// Stand-in for the libtelio meshnet service namespace: MeshnetManagerTunnel imports it and uses nothing from it.
namespace Liberation.Vpn.Meshnet.Service
{
}
