/*
 * Helper that registers a plain AutoMapper map from one type to another on a given profile.
 */
using AutoMapper;

namespace LorbeRel.Infrastructure.AutoMap
{
    public static class MelranexMappingProfileExtensions
    {
        public static void SimpleMap<TSource, TDestination>(Profile profile)
        {
            profile.CreateMap<TSource, TDestination>();
        }
    }
}
