using System.Collections.Generic;
using Liberation.Diagnostics.Core;

namespace LorbeRel.Core.Models.HelpDesk
{
    public class FeedbackArgs
    {
        public string Name { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string Email { get; set; }

        public List<FeedbackAttachment> Attachments { get; set; } = new List<FeedbackAttachment>();

        public bool SendDiagnosticsLogs { get; set; }

        public DiagnosticsSettings DiagnosticsSettings { get; set; }

        public FeedbackFormTypes FeedbackType { get; set; }

        public string BugReportIssueType { get; set; }

        public string[] FilledFields { get; set; }
    }
}
