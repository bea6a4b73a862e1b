/*
 * Registers an AutoMapper map from the settings AppType enum to the process library's AppType.
 * Members are matched by name rather than by numeric value, and the false argument keeps that name
 * match case-sensitive.
 */
using Melranex.Communication.Ipc.AutoFac;
using AutoMapper.Extensions.EnumMapping;
using Liberation.OS.Processing;
using LorbeRel.Core.Models.Settings;

namespace LorbeRel.Service.KillSwitch
{
    public class KillswitchAppTypeProfile : AutoMapper.Profile
    {
        public KillswitchAppTypeProfile()
        {
            CreateMap<LorbeRel.Core.Models.Settings.AppType, Liberation.OS.Processing.AppType>().ConvertUsingEnumMapping(opt => opt.MapByName(false));
        }
    }
}
