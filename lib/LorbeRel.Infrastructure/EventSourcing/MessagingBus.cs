/*
 * Declares an IMessagingBus implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Bus;

namespace LorbeRel.Infrastructure.EventSourcing
{
    public class MessagingBus : IMessagingBus
    {
    }
}
