/*
 * Declares an ITaskFactory implementation whose body has no members.
 */
using LorbeRel.Core.Contracts.Interfaces.Parallel;

namespace LorbeRel.Infrastructure.Parallel
{
    public class SequentialTaskFactory : ITaskFactory
    {
    }
}
