/*
 * Publishes service events as MediatR notifications, so every registered handler for the event
 * type receives them; the returned task completes after the handlers.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Messaging;
using MediatR;

namespace LorbeRel.Service.Events
{
    public class ServiceEventFacade : IEventFacade
    {
        private readonly IMediator _mediator;

        public ServiceEventFacade(IMediator mediator)
        {
            _mediator = mediator;
        }

        public Task Publish<TEvent>(TEvent notification) where TEvent : IEvent => _mediator.Publish(notification);
    }
}
