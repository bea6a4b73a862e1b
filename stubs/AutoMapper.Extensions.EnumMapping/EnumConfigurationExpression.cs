// Stand-in for the AutoMapper.Extensions.EnumMapping package: builds the source-to-destination value table.
using System;
using System.Collections.Generic;

namespace AutoMapper.Extensions.EnumMapping
{
    internal class EnumConfigurationExpression<TSource, TDestination> : IEnumConfigurationExpression<TSource, TDestination>
        where TSource : struct, Enum
        where TDestination : struct, Enum
    {
        private readonly Dictionary<TSource, TDestination> _overrides = new Dictionary<TSource, TDestination>();
        private bool _byName;
        private bool _ignoreCase;

        public IEnumConfigurationExpression<TSource, TDestination> MapByName(bool ignoreCase = false)
        {
            _byName = true;
            _ignoreCase = ignoreCase;
            return this;
        }

        public IEnumConfigurationExpression<TSource, TDestination> MapValue(TSource source, TDestination destination)
        {
            _overrides[source] = destination;
            return this;
        }

        public Dictionary<TSource, TDestination> BuildMap()
        {
            var map = new Dictionary<TSource, TDestination>();
            foreach (var source in Enum.GetValues<TSource>())
            {
                if (_overrides.TryGetValue(source, out var overridden))
                {
                    map[source] = overridden;
                }
                else if (_byName)
                {
                    if (Enum.TryParse<TDestination>(source.ToString(), _ignoreCase, out var byName) && Enum.IsDefined(byName))
                    {
                        map[source] = byName;
                    }
                }
                else
                {
                    var byValue = (TDestination)Enum.ToObject(typeof(TDestination), Convert.ToInt64(source));
                    if (Enum.IsDefined(byValue))
                    {
                        map[source] = byValue;
                    }
                }
            }

            return map;
        }
    }
}
