namespace LorbeRel.Core.Contracts.Interfaces.Parallel
{
    public interface ITaskFactory
    {
    }
}
