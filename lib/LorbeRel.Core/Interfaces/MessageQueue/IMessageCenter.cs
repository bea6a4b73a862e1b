namespace LorbeRel.Core.Interfaces.MessageQueue
{
    public interface IMessageCenter
    {
    }
}
