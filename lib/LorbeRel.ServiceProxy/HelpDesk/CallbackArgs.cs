/*
 * Data carried by a help-desk callback: the outcome of a submitted report and its chosen options.
 */
namespace LorbeRel.ServiceProxy.HelpDesk
{
    public class CallbackArgs
    {
        public bool Success { get; set; }

        public string BugReportIssueType { get; set; }

        public bool SendDiagnosticsLogs { get; set; }

        public bool IncludeInstalledApps { get; set; }

        public int ImagesCount { get; set; }

        public string FilledFields { get; set; }
    }
}
