// Stand-in for the packet-divert driver wrapper's services namespace: the service imports it but uses none of its types.
namespace Liberation.PacketDivert.Services
{
}
