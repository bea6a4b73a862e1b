/*
 * Registers two AutoMapper enum conversions from the VPN library's VpnState, one into the proxy
 * state and one into the core model's VpnState, each matching members by name rather than by
 * numeric value.
 */
using AutoMapper;
using AutoMapper.Extensions.EnumMapping;
using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.Service.Vpn
{
    public class VpnStateProfile : Profile
    {
        public VpnStateProfile()
        {
            CreateMap<Liberation.Vpn.VPN.VpnState, VpnStateProxy>().ConvertUsingEnumMapping(opt => opt.MapByName());
            CreateMap<Liberation.Vpn.VPN.VpnState, LorbeRel.Core.Models.Vpn.VpnState>().ConvertUsingEnumMapping(opt => opt.MapByName());
        }
    }
}
