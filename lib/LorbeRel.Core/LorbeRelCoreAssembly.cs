using System.Reflection;

namespace LorbeRel.Core
{
    public static class LorbeRelCoreAssembly
    {
        public static Assembly Value { get; } = typeof(LorbeRelCoreAssembly).Assembly;
    }
}
