/*
 * Declares an IEventSessionIdProvider implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Events;

namespace LorbeRel.Infrastructure.EventSourcing
{
    public class EventSessionIdProvider : IEventSessionIdProvider
    {
    }
}
