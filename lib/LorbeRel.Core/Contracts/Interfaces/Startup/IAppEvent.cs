namespace LorbeRel.Core.Contracts.Interfaces.Startup
{
    public interface IAppEvent
    {
    }
}
