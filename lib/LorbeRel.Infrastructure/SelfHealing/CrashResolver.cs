/*
 * Declares the crash resolver as an ICrashResolver, adding no members.
 */
using LorbeRel.Core.Interfaces.ErrorHandling;

namespace LorbeRel.Infrastructure.SelfHealing
{
    public class CrashResolver : ICrashResolver
    {
    }
}
