// Stand-in for the packet-divert driver wrapper: kind of a split-tunnelled app.
namespace Liberation.PacketDivert.Models
{
    public enum AppType
    {
        Regular,
        Service
    }
}
