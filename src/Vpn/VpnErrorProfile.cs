/*
 * Maps the VPN library's manager and reconnect error enums to their proxy enums by member name,
 * not numeric value, through AutoMapper.
 */
using AutoMapper;
using AutoMapper.Extensions.EnumMapping;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.Service.Vpn
{
    public class VpnErrorProfile : Profile
    {
        public VpnErrorProfile()
        {
            CreateMap<VpnManagerErrorType, VpnErrorTypeProxy>().ConvertUsingEnumMapping(opt => opt.MapByName());
            CreateMap<VpnReconnectErrorType, VpnReconnectErrorTypeProxy>().ConvertUsingEnumMapping(opt => opt.MapByName());
        }
    }
}
