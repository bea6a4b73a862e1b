using LorbeRel.Core.Interfaces.Messaging;

namespace LorbeRel.Core.Models.Notifications
{
    public class MagicDnsFailed : IEvent
    {
        public MagicDnsFailed(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
