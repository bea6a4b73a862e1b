// Stand-in for the AutoMapper.Extensions.EnumMapping package: options of an enum mapping.
using System;

namespace AutoMapper.Extensions.EnumMapping
{
    public interface IEnumConfigurationExpression<TSource, TDestination>
        where TSource : struct, Enum
        where TDestination : struct, Enum
    {
        IEnumConfigurationExpression<TSource, TDestination> MapByName(bool ignoreCase = false);

        IEnumConfigurationExpression<TSource, TDestination> MapValue(TSource source, TDestination destination);
    }
}
