/*
 * Declares an IEventStore implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Events;

namespace LorbeRel.Infrastructure.EventSourcing
{
    public class EventStore : IEventStore
    {
    }
}
