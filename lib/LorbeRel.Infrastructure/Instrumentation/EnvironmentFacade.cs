/*
 * Abstract base for IEnvironmentFacade; each subclass decides how GetVariable reads a variable.
 */
using LorbeRel.Core.Interfaces.Instrumentation;

namespace LorbeRel.Infrastructure.Instrumentation
{
    public abstract class EnvironmentFacade : IEnvironmentFacade
    {
        public abstract string GetVariable(string variableName);
    }
}
