/*
 * Exposes the assembly that holds the service's code, resolved once.
 */
using System.Reflection;

namespace LorbeRel.Service
{
    public static class LorbeRelServiceAssembly
    {
        public static Assembly Value { get; } = typeof(LorbeRelServiceAssembly).Assembly;
    }
}
