using LorbeRel.Core.Interfaces.Messaging;

namespace LorbeRel.Core.Models.Updates
{
    public class UpdaterServiceStateChanged : IEvent
    {
        public UpdaterServiceStateChanged(string status)
        {
            Status = status;
        }

        public string Status { get; set; }
    }
}
