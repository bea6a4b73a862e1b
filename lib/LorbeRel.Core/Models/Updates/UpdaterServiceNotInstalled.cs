using LorbeRel.Core.Interfaces.Messaging;

namespace LorbeRel.Core.Models.Updates
{
    public class UpdaterServiceNotInstalled : IEvent
    {
    }
}
