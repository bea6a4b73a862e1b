/*
 * Drives the help desk service end to end against a LocalServer and checks what reaches it. The
 * constructor rewrites the program's config so the help desk base URL points at that server, opens
 * a callback pipe whose calls land in a recorder, and writes a log file and an image under a
 * temporary home folder. Each test sends feedback through IHelpDeskGrpc, then checks the POSTs the
 * server kept, the callback the recorder got, and whether each form may be sent again. Dispose
 * closes the pipe, then the container, then the server.
 */
using System.Configuration;
using System.IO.Compression;
using System.Text;
using Autofac;
using Liberation.Diagnostics.Core;
using LorbeRel.Core.Models.HelpDesk;
using LorbeRel.Infrastructure.Common;
using LorbeRel.Service.Configuration;
using LorbeRel.ServiceProxy.HelpDesk;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Communication.Ipc.AutoFac;
using Xunit;

namespace LorbeRel.Service.Tests
{
    // The app's side of the help desk callback pipe.
    public class HelpDeskCallbackRecorder : IHelpDeskEventCallbackGrpc, IGrpcService<IHelpDeskEventCallbackGrpc>
    {
        public List<CallbackArgs> Calls { get; } = new();

        public Task OnCallback(CallbackArgs args)
        {
            // Locking the list itself guards it against concurrent callbacks; tests read it only
            // after the awaited send returns.
            lock (Calls) Calls.Add(args);
            return Task.CompletedTask;
        }
    }

    public class HelpDeskTests : IDisposable
    {
        private readonly LocalServer _server = new();
        private readonly MelranexContainer _service = ServiceContainerBuilder.Build();
        private readonly HelpDeskCallbackRecorder _app = new();
        private readonly AppCallbackPipe<IHelpDeskEventCallbackGrpc> _callbackPipe;
        private readonly string _home = Directory.CreateTempSubdirectory().FullName;

        // The help desk base URL is a setting of the program's config: point it at the local server.
        public HelpDeskTests()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Remove first, so the setting holds only this server's URL whatever an earlier run
            // left in the file.
            config.AppSettings.Settings.Remove(HttpClientFactory.HelpDeskBaseUrlSetting);
            config.AppSettings.Settings.Add(HttpClientFactory.HelpDeskBaseUrlSetting, _server.Url + "helpdesk/");
            config.Save();
            // RefreshSection drops the cached appSettings section, so the service's next read sees
            // the saved URL.
            ConfigurationManager.RefreshSection("appSettings");

            _callbackPipe = new AppCallbackPipe<IHelpDeskEventCallbackGrpc>(_app);

            // The archive is expected to carry LorbeRel/logs/app.log under the home folder as
            // AppLogs/app.log, and shot.png is the image whose bytes the first upload must hold.
            Directory.CreateDirectory(Path.Combine(_home, "LorbeRel", "logs"));
            File.WriteAllText(Path.Combine(_home, "LorbeRel", "logs", "app.log"), "app log");
            File.WriteAllText(Path.Combine(_home, "shot.png"), "image");
        }

        private IHelpDeskGrpc HelpDesk => _service.Container.Resolve<IHelpDeskGrpc>();

        public void Dispose()
        {
            _callbackPipe.Dispose();
            _service.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task TicketWithTheImageAndTheDiagnosticsArchiveReachesTheHelpDeskAndBlocksOnlyItsForm()
        {
            await HelpDesk.SendFeedback(Feedback("shot.png"));

            var posts = _server.Posts.ToArray();
            // The server answers each POST with its running count as id, so the image upload gets
            // id 1 and the archive id 2, the two ids the ticket body must list.
            Assert.Equal(new[] { "/helpdesk/uploads", "/helpdesk/uploads", "/helpdesk/tickets" }, posts.Select(p => p.Path));
            Assert.Equal("image", Encoding.UTF8.GetString(posts[0].Body));
            using (var archive = new ZipArchive(new MemoryStream(posts[1].Body)))
            {
                Assert.Contains(archive.Entries, e => e.FullName == "AppLogs/app.log");
            }

            Assert.Contains("\"uploads\":[\"1\",\"2\"]", Encoding.UTF8.GetString(posts[2].Body));
            var callback = Assert.Single(_app.Calls);
            Assert.True(callback.Success);
            // FilledFields is joined with a comma: {"Subject", "Message"} becomes
            // "Subject,Message".
            Assert.Equal((1, "Subject,Message"), (callback.ImagesCount, callback.FilledFields));

            Assert.False(await HelpDesk.CanSendFeedback(FeedbackFormTypes.BugReport));
            Assert.True(await HelpDesk.CanSendFeedback(FeedbackFormTypes.Feedback));
        }

        [Fact]
        public async Task MissingAttachmentSendsNothingAndLeavesTheFormOpen()
        {
            // A nonexistent attachment path stops the send before any upload, and a single failed
            // callback is raised.
            await HelpDesk.SendFeedback(Feedback("missing.png"));

            Assert.Empty(_server.Posts);
            Assert.False(Assert.Single(_app.Calls).Success);
            Assert.True(await HelpDesk.CanSendFeedback(FeedbackFormTypes.BugReport));
        }

        /// <summary>
        /// SettingsBasePath is the same home folder, so the diagnostics archive picks up the log
        /// written in the constructor.
        /// </summary>
        private FeedbackArgs Feedback(string attachment) => new()
        {
            Subject = "s",
            Message = "m",
            Attachments = { new FeedbackAttachment { Path = Path.Combine(_home, attachment), Name = attachment, Type = AttachmentTypes.Image } },
            SendDiagnosticsLogs = true,
            DiagnosticsSettings = new DiagnosticsSettings { SettingsBasePath = _home },
            FeedbackType = FeedbackFormTypes.BugReport,
            FilledFields = new[] { "Subject", "Message" }
        };
    }
}
