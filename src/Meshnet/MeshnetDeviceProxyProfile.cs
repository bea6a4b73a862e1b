/*
 * Registers AutoMapper maps in both directions between MeshnetDevice and MeshnetDeviceProxy
 * through the SimpleMap helper, so either type converts into the other.
 */
using AutoMapper;
using Liberation.Vpn.Meshnet.Models;
using LorbeRel.Core.Models.Meshnet.Contracts;
using static LorbeRel.Infrastructure.AutoMap.MelranexMappingProfileExtensions;

namespace LorbeRel.Service.Meshnet;

public class MeshnetDeviceProxyProfile : Profile
{
    public MeshnetDeviceProxyProfile()
    {
        SimpleMap<MeshnetDevice, MeshnetDeviceProxy>(this);
        SimpleMap<MeshnetDeviceProxy, MeshnetDevice>(this);
    }
}
