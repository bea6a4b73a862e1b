namespace LorbeRel.Core.Interfaces.Instrumentation
{
    public interface IEnvironmentFacade
    {
    }
}
