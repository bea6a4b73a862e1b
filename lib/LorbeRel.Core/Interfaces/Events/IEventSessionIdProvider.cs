namespace LorbeRel.Core.Interfaces.Events
{
    public interface IEventSessionIdProvider
    {
    }
}
