/*
 * Registers AutoMapper enum conversions from proxy VPN protocols to core protocols, and from core
 * settings app types to the split-tunnel driver's app types, both matched by member name.
 */
using AutoMapper;
using AutoMapper.Extensions.EnumMapping;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.Service.Vpn
{
    public class VpnProtocolProfile : Profile
    {
        public VpnProtocolProfile()
        {
            // MapValue sends NordlynxTcp to MelranexLynx explicitly, and every other proxy value
            // is matched to the core member of the same name.
            CreateMap<VpnProtocolProxy, VpnProtocol>().ConvertUsingEnumMapping(opt => opt
                .MapByName()
                .MapValue(VpnProtocolProxy.NordlynxTcp, VpnProtocol.MelranexLynx));
            // The split-tunnel driver's app type that ProxyContractsMapper converts settings into.
            CreateMap<LorbeRel.Core.Models.Settings.AppType, Liberation.PacketDivert.Models.AppType>()
                .ConvertUsingEnumMapping(opt => opt.MapByName());
        }
    }
}
