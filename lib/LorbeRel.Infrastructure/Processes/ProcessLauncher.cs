/*
 * Declares an IProcessLauncher implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Shell;

namespace LorbeRel.Infrastructure.Processes
{
    public class ProcessLauncher : IProcessLauncher
    {
    }
}
