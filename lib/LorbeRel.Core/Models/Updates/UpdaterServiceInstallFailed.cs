using LorbeRel.Core.Interfaces.Messaging;

namespace LorbeRel.Core.Models.Updates
{
    public class UpdaterServiceInstallFailed : IEvent
    {
        public UpdaterServiceInstallFailed(string reason, int returnCode)
        {
            Reason = reason;
            ReturnCode = returnCode;
        }

        public string Reason { get; set; }

        public int ReturnCode { get; set; }
    }
}
