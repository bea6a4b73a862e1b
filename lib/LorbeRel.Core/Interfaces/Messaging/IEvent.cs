using MediatR;

namespace LorbeRel.Core.Interfaces.Messaging
{
    public interface IEvent : INotification
    {
    }
}
