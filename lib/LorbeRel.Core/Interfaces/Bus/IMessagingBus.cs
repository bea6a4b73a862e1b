namespace LorbeRel.Core.Interfaces.Bus
{
    public interface IMessagingBus
    {
    }
}
