namespace LorbeRel.Core.Models.HelpDesk
{
    public enum FeedbackFormTypes
    {
        Feedback,
        BugReport,
        FeatureRequest
    }
}
