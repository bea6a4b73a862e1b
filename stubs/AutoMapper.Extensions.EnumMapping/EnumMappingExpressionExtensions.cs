// Stand-in for the AutoMapper.Extensions.EnumMapping package: enum-to-enum conversion by member name or value.
using System;
using AutoMapper;

namespace AutoMapper.Extensions.EnumMapping
{
    public static class EnumMappingExpressionExtensions
    {
        public static void ConvertUsingEnumMapping<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mappingExpression,
            Action<IEnumConfigurationExpression<TSource, TDestination>> options = null)
            where TSource : struct, Enum
            where TDestination : struct, Enum
        {
            var configuration = new EnumConfigurationExpression<TSource, TDestination>();
            options?.Invoke(configuration);
            mappingExpression.ConvertUsing(new EnumTypeConverter<TSource, TDestination>(configuration.BuildMap()));
        }
    }
}
