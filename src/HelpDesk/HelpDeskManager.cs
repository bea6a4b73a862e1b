/*
 * Builds help-desk tickets from feedback form data, sends them through the help-desk client, and
 * limits how often each form type may send. SendFeedback opens each attachment file and, if asked,
 * builds a diagnostics archive from several log and temp folders and attaches it. It then sends
 * the ticket and records the send time for that form type. Every stream it opened is closed in
 * finally, whether the send succeeded or failed. CanSendFeedback reads the recorded times, which
 * are held only in the public in-memory list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Liberation.Configuration;
using Liberation.Diagnostics.Core;
using Liberation.Diagnostics.Diagnostics;
using Liberation.HelpDesk;
using Liberation.HelpDesk.Contracts;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Models.HelpDesk;
using LorbeRel.Shared;
using Attachment = Liberation.HelpDesk.Contracts.Attachment;

namespace LorbeRel.Service.HelpDesk
{
    public class HelpDeskManager
    {
        private readonly IHelpDeskClient _helpDeskClient;
        private readonly ISandboxAssembliesCacheProvider _assembliesCacheProvider;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        /// <summary>
        /// Minutes a form type must wait after its last successful send.
        /// </summary>
        private static int FeedbackFrequencyInMinutes = 5;
        
        public List<FeedbackSentHistoryEntry> LastSentDates { get; set; } = new List<FeedbackSentHistoryEntry>();

        public HelpDeskManager(IHelpDeskClient helpDeskClient, ISandboxAssembliesCacheProvider assembliesCacheProvider)
        {
            _helpDeskClient = helpDeskClient;
            _assembliesCacheProvider = assembliesCacheProvider;
        }
        public async Task<bool> SendFeedback(FeedbackArgs args)
        {
            _log.Info("Sending bug report from service");
            // Every opened stream is collected here so that finally can close it, even if a later
            // file open, the diagnostics step or the send throws.
            var fileStreams = new List<FileStream>();

            try
            {
                var ticket = new TicketRequest
                {
                    Name = args.Name,
                    Subject = args.Subject,
                    Message = args.Message,
                    Email = args.Email
                };

                foreach (var attachment in args.Attachments)
                {
                    // FileMode.Open throws when the file is missing. The catch then returns false,
                    // and any streams already opened are still closed.
                    var attachmentFile = new FileStream(attachment.Path, FileMode.Open);
                    ticket.Attachments.Add(new Attachment { Data = attachmentFile, Name = attachment.Name });
                    fileStreams.Add(attachmentFile);
                }

                if (args.SendDiagnosticsLogs)
                {
                    _log.Info($"Attaching diagnostics. Include installed apps: {args.DiagnosticsSettings.IncludeInstalledApps}");
                    // AttachDiagnostics adds the archive to the ticket itself. It returns the
                    // stream only so it can be closed here, and returns null when there is no
                    // archive.
                    var diagnosticsFileStream = await AttachDiagnostics(ticket, args.DiagnosticsSettings);
                    if (diagnosticsFileStream != null)
                    {
                        fileStreams.Add(diagnosticsFileStream);
                    }
                }

                _log.Info($"Sending feedback with {fileStreams.Count} attachments...");
                var id = await _helpDeskClient.SendTicket(ticket);
                _log.Info($"Ticket with id {id} has been created!");
                // The send time is recorded only after SendTicket returns, so a failed send does
                // not start the waiting period.
                UpdateLastSentDate(args.FeedbackType);

                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including failures in attachments and diagnostics, is reported to
                // the caller as false instead of being thrown.
                _log.Error("Feedback sending failed: " + ex.Message, ex);
                return false;
            }
            finally
            {
                _log.Info("Closing file streams.");
                fileStreams.ForEach(f => f.Close());
            }
        }

        private async Task<FileStream> AttachDiagnostics(TicketRequest ticket, DiagnosticsSettings settings)
        {
            // A null ticket skips diagnostics entirely and falls through to return null.
            if (ticket != null)
            {
                // Four folders come from the settings base path and the rest are fixed. With base
                // path "B", the app logs folder is "B\LorbeRel\logs", the app folder is
                // "B\LorbeRel" and the user temp folder is "B\Temp".
                var logDir = AppLogsFolder(settings.SettingsBasePath);
                var servLogDir = ServiceLogsFolder();
                var diagnosticsDir = DiagnosticsFolder();
                var tempDir = UserTempFolder(settings.SettingsBasePath);
                var tempSystemDir = SystemTempFolder();
                var lorbeRelDir = AppFolder(settings.SettingsBasePath);
                var updaterLogsDir = UpdaterLogsFolder();

                var diagnostics = new LorbeRelDiagnostics(
                    logDir, servLogDir, diagnosticsDir, tempDir, tempSystemDir, lorbeRelDir, updaterLogsDir);

                var archivePath = await diagnostics.CreateArchive(settings);

                // The archive is attached only when the returned path is non-blank and the file
                // exists. Otherwise the ticket is sent without diagnostics.
                if (!archivePath.IsNullOrWhiteSpace() && File.Exists(archivePath))
                {
                    var archiveFile = File.OpenRead(archivePath);
                    ticket.Attachments.Add(new Attachment { Name = "DiagnosticsArchive.zip", Data = archiveFile });
                    return archiveFile;
                }
            }

            return null;
        }

        public bool CanSendFeedback(FeedbackFormTypes type)
        {
            // An empty history allows sending for every type.
            if (!LastSentDates.Any())
            {
                return true;
            }

            // Only entries of the requested type count, and a type with no entries is allowed
            // because All over an empty set is true. The comparison is strict, in local time:
            // after a send at 10:00, a send is refused at 10:05 and allowed at 10:06.
            return LastSentDates.Where(x => x.Type == type).All(x => x.Date.AddMinutes(FeedbackFrequencyInMinutes) < DateTime.Now);
        }

        private void UpdateLastSentDate(FeedbackFormTypes type)
        {
            _log.Info($"Updating {type} form last send date");
            // Updates the first entry of this type, so this method keeps at most one entry per
            // type.
            var value = LastSentDates.FirstOrDefault(x => x.Type == type);

            if (value == null)
            {
                LastSentDates.Add(new FeedbackSentHistoryEntry { Type = type, Date = DateTime.Now });
            }
            else
            {
                value.Date = DateTime.Now;
            }

            _log.Info($"{type} form last send date updated");
        }

        /// <summary>
        /// The trailing backslash makes the combined path end with a separator.
        /// </summary>
        private string DiagnosticsFolder()
            => Path.Combine(_assembliesCacheProvider.EntryAssemblyDirectory(), @"Diagnostics\");

        private string ServiceLogsFolder()
            => Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"LorbeRel\logs");

        private string AppLogsFolder(string basePath)
            => Path.Combine(basePath, @"LorbeRel\logs");

        private string AppFolder(string basePath)
            => Path.Combine(basePath, @"LorbeRel");

        private string UserTempFolder(string basePath)
            => Path.Combine(basePath, @"Temp");

        private string SystemTempFolder()
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"Temp");

        private string UpdaterLogsFolder()
            => Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"MelranexUpdater\logs");
    }
}
