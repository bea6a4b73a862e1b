namespace LorbeRel.Core.Models.HelpDesk
{
    public class FeedbackAttachment
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public AttachmentTypes Type { get; set; }
    }
}
