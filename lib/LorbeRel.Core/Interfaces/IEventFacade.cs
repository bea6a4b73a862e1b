using System.Threading.Tasks;
using LorbeRel.Core.Interfaces.Messaging;

namespace LorbeRel.Core.Interfaces
{
    public interface IEventFacade
    {
        Task Publish<TEvent>(TEvent notification)
            where TEvent : IEvent;
    }
}
