// Stand-in for the packet-divert driver wrapper's Autofac registration.
using Autofac;

namespace Liberation.PacketDivert.Extensions.Autofac
{
    public static class PacketDivertContainerBuilderExtensions
    {
        public static void AddPacketDivert(this ContainerBuilder builder)
        {
            builder.RegisterType<PacketDivertManager>().AsSelf().As<IPacketDivertManager>().SingleInstance();
        }
    }
}
