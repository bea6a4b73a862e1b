using LorbeRel.Core.Interfaces.Messaging;

namespace LorbeRel.Core.Models.Updates
{
    public class UpdaterServiceInstallSucceeded : IEvent
    {
    }
}
