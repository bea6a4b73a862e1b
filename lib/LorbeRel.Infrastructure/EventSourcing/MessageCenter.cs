/*
 * Declares an IMessageCenter implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.MessageQueue;

namespace LorbeRel.Infrastructure.EventSourcing
{
    public class MessageCenter : IMessageCenter
    {
    }
}
