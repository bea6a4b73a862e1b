/*
 * Declares an ICrashCounter implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.ErrorHandling;

namespace LorbeRel.Infrastructure.CrashReporting
{
    public class BugsnagCrashCounter : ICrashCounter
    {
    }
}
