// Stand-in for the AutoMapper.Extensions.EnumMapping package: converts with the built value table.
using System;
using System.Collections.Generic;
using AutoMapper;

namespace AutoMapper.Extensions.EnumMapping
{
    internal class EnumTypeConverter<TSource, TDestination> : ITypeConverter<TSource, TDestination>
        where TSource : struct, Enum
        where TDestination : struct, Enum
    {
        private readonly Dictionary<TSource, TDestination> _map;

        public EnumTypeConverter(Dictionary<TSource, TDestination> map)
        {
            _map = map;
        }

        public TDestination Convert(TSource source, TDestination destination, ResolutionContext context)
        {
            if (_map.TryGetValue(source, out var result))
            {
                return result;
            }

            throw new InvalidOperationException($"{typeof(TSource).Name}.{source} has no mapping to {typeof(TDestination).Name}");
        }
    }
}
