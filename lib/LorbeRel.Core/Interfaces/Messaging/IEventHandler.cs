using MediatR;

namespace LorbeRel.Core.Interfaces.Messaging
{
    public interface IEventHandler<in T> : INotificationHandler<T>
        where T : IEvent
    {
    }
}
