/*
 * Turns each handled notification into JSON and hands it to the events manager, completing
 * synchronously.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Newtonsoft.Json;

namespace LorbeRel.Service.Events
{
    // Every notification published in the service is stored for the app, which reads it through
    // WinServiceEventsGrpc.
    public class ServiceToAppNotificationHandler<TNotification> : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly EventsManager _eventsManager;

        public ServiceToAppNotificationHandler(EventsManager eventsManager)
        {
            _eventsManager = eventsManager;
        }

        public Task Handle(TNotification notification, CancellationToken cancellationToken)
        {
            // The key is the short name of the type argument, not the runtime type, so a
            // notification of type Foo is stored under "Foo" as {"Type":"Foo","Data":{...}}.
            var eventJson = JsonConvert.SerializeObject(new { Type = typeof(TNotification).Name, Data = notification });
            _eventsManager.AddEvent(typeof(TNotification).Name, eventJson);

            return Task.CompletedTask;
        }
    }
}
