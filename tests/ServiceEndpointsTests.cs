/*
 * Checks the service's IPC endpoints one by one against a container built the way the service
 * builds it. The endpoints cover actions, events, sessions, certificate trust, the main network
 * adapter, restart and the restarter service, LibMoose event sending, the updater health check and
 * periodic task times. The certificate test goes through a real IpcServer on a unique pipe and the
 * IpcClient program. The tests that install or uninstall a service read its state first and
 * restore it in finally. TempPaths, TempDir and TaskFactory root the settings store in a fresh
 * temporary folder, so periodic task times stay out of the service's own settings file.
 */
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using Autofac;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Certificates;
using LorbeRel.Core.Interfaces.FileInteraction;
using LorbeRel.Core.Models.NetworkAdapter;
using LorbeRel.Core.Models.Updates;
using LorbeRel.Core.PeriodicTasks;
using LorbeRel.Infrastructure.Network;
using LorbeRel.Infrastructure.Win32Service;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.Events;
using LorbeRel.Service.HealthCheck;
using LorbeRel.Service.PeriodicTasks;
using LorbeRel.Service.RestartOnDemand;
using LorbeRel.Service.Settings;
using LorbeRel.Service.Settings.Storage;
using LorbeRel.Service.Updater;
using LorbeRel.ServiceProxy.Action;
using LorbeRel.ServiceProxy.LibMoose;
using LorbeRel.ServiceProxy.NetworkAdapter;
using LorbeRel.ServiceProxy.Restart;
using LorbeRel.ServiceProxy.ServiceChannelStatus;
using LorbeRel.ServiceProxy.Session;
using Melranex.Communication.Ipc;
using Melranex.Communication.Ipc.AutoFac;
using Newtonsoft.Json.Linq;
using Restarter.Client;
using Xunit;

namespace LorbeRel.Service.Tests
{
    public class ServiceEndpointsTests : IDisposable
    {
        private const string Updater = "MelranexUpdaterService";
        private readonly MelranexContainer _container = ServiceContainerBuilder.Build();

        private IContainer C => _container.Container;

        public void Dispose() => _container.Dispose();

        [Fact]
        public async Task ActionIsReplacedByItsGuidAndRemoved()
        {
            var actions = C.Resolve<IActionGrpc>();
            var id = Guid.NewGuid();
            await actions.UpsertAction("{\"v\":1}", id);
            await actions.UpsertAction("{\"v\":2}", id);
            // Two upserts under one GUID leave a single entry holding the second JSON.
            Assert.Equal(new[] { "{\"v\":2}" }, await actions.GetActions());

            await actions.RemoveAction(id);
            Assert.Empty(await actions.GetActions());
        }

        [Fact]
        public async Task PublishedEventIsTakenOnceAndTheNewestTwentyAreKeptByType()
        {
            var events = C.Resolve<IEventsGrpc>();
            // Codes 0 through 20 publish 21 events of one type, one more than the 20 the store
            // keeps.
            for (var code = 0; code <= 20; code++)
            {
                await C.Resolve<IEventFacade>().Publish(new UpdaterServiceInstallFailed("test", code));
            }

            const string json = "{\"Type\":\"UpdaterServiceInstallFailed\",\"Data\":{\"Reason\":\"test\",\"ReturnCode\":7}}";
            Assert.Contains(json, await events.GetUnprocessedEvents());
            // Unprocessed events are handed out once: a second read no longer contains code 7.
            Assert.DoesNotContain(json, await events.GetUnprocessedEvents());
            var kept = await events.GetEvents(nameof(UpdaterServiceInstallFailed));
            Assert.Equal(20, kept.Length);
            // With 21 events and room for 20, code 0 is dropped, so the kept list runs from code 1
            // to code 20, oldest first.
            Assert.Equal((1, 20), (JObject.Parse(kept[0])["Data"]["ReturnCode"].Value<int>(), JObject.Parse(kept[19])["Data"]["ReturnCode"].Value<int>()));
        }

        [Fact]
        public async Task NewConnectionSessionLeavesTheAppSessionAlone()
        {
            var sessions = C.Resolve<ISessionGrpc>();
            var session = await sessions.GetSession(false);
            var connection = await sessions.GenerateGuid(true);
            // GenerateGuid(true) replaces only the connection session. GetSession(false) still
            // returns the app session read earlier.
            Assert.Equal(connection, await sessions.GetSession(true));
            Assert.Equal(session, await sessions.GetSession(false));
        }

        [Fact]
        public async Task CertificateSentAsBase64OverThePipeBecomesTrustedWithTheCertificatesItSigned()
        {
            using var cert = SelfSigned("CN=test ca");
            using var rsa = RSA.Create(2048);
            // The server certificate is issued by the test CA with serial number {1} and the CA's
            // own validity period.
            using var server = new CertificateRequest("CN=server", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .Create(cert, cert.NotBefore, cert.NotAfter, new byte[] { 1 });
            using var stranger = SelfSigned("CN=stranger");
            var validator = C.Resolve<ICertificateValidator>();
            // Before the CA is added, the server certificate fails with a chain error.
            Assert.False(validator.IsValid(server, null, SslPolicyErrors.RemoteCertificateChainErrors));

            var pipe = "LorbeRelTest-" + Guid.NewGuid().ToString("N");
            var ipc = new IpcServer(C, pipe);
            ipc.Start();
            try
            {
                // The CA is passed as base64 of its raw DER bytes through the command line client,
                // and exit code 0 is expected.
                Assert.Equal(0, await IpcClient.Program.Main(new[] { "--pipe", pipe, "call", "ICertificatesGrpc", "AddTrustedCertificate", Convert.ToBase64String(cert.RawData) }));
            }
            finally
            {
                ipc.Stop();
            }

            // After that, the CA and the certificate it signed pass despite the chain error flag,
            // while an unrelated self-signed certificate still fails.
            Assert.True(validator.IsValid(cert, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.True(validator.IsValid(server, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.False(validator.IsValid(stranger, null, SslPolicyErrors.RemoteCertificateChainErrors));
        }

        private static X509Certificate2 SelfSigned(string subject)
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // The arguments are CA true, no path length limit and critical. This lets the
            // certificate sign the server certificate.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            return request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
        }

        [Fact]
        public async Task MainAdapterOrEmpty()
        {
            var info = await C.Resolve<INetworkAdapterTypeInformationGrpc>().GetMainNetworkAdapterInformation();
            var main = new NetworkAdapterInformationService().GetMainNetworkAdapterInformation();

            // The endpoint must agree with the adapter service's own answer. With no main adapter,
            // the expected result is an empty description and type Unknown.
            Assert.Equal((main?.Description ?? "", main?.Type ?? NetworkAdapterType.Unknown), (info.Description, info.Type));
        }

        [Fact]
        public async Task StatusAndRestart()
        {
            var status = C.Resolve<IServiceChannelStatusGrpc>();
            Assert.False(await status.IsRestartNeeded());
            // A restart request switches IsRestartNeeded from false to true.
            C.Resolve<IServiceRestartOnDemand>().RequestRestart();
            Assert.True(await status.IsRestartNeeded());

            // The restarter service's state is read first so finally can put it back as it was.
            var before = ServiceManagerState.Get(RestarterClient.ServiceName);
            try
            {
                ServiceManagerState.Uninstall(RestarterClient.ServiceName);
                // With the restarter service uninstalled, RestartAfterUpdate returns false. Once
                // it is installed, the call returns true and leaves the service Running.
                Assert.False(await C.Resolve<IRestartGrpc>().RestartAfterUpdate());

                ServiceManagerState.Install(RestarterClient.ServiceName, "LorbeRel", "/opt/lorberel", ServiceStartMode.Automatic);
                Assert.True(await C.Resolve<IRestartGrpc>().RestartAfterUpdate());
                Assert.Equal(ServiceControllerStatus.Running, ServiceManagerState.Get(RestarterClient.ServiceName).Status);
            }
            finally
            {
                StandInState.RestoreService(RestarterClient.ServiceName, before);
            }
        }

        [Fact]
        public async Task EventSendingTogglesOnlyOnceTheWorkerStarted()
        {
            var moose = C.Resolve<ILibMooseGrpc>();
            // Toggling fails before the worker has started. StartLibMooseWorker returns true
            // whether given true or false, and toggling then succeeds.
            Assert.False(await moose.ToggleEventSend(true));
            Assert.True(await moose.StartLibMooseWorker(true));
            Assert.True(await moose.StartLibMooseWorker(false));
            Assert.True(await moose.ToggleEventSend(false));
        }

        [Fact]
        public async Task UpdaterHealthCheckInstallsOrStartsTheUpdater()
        {
            var before = ServiceManagerState.Get(Updater);
            try
            {
                var events = C.Resolve<IEventsGrpc>();
                ServiceManagerState.Uninstall(Updater);
                await HealthChecker().OnAfterStartup();
                // The failure event arrives after OnAfterStartup returns, so the test polls for
                // it. It then expects one not-installed event and a failure naming the missing
                // setup file.
                await Wait.Until(() => events.GetEvents(nameof(UpdaterServiceInstallFailed)).Result.Length > 0);
                Assert.Single(await events.GetEvents(nameof(UpdaterServiceNotInstalled)));
                Assert.Contains("Setup file does not exist", (await events.GetEvents(nameof(UpdaterServiceInstallFailed)))[0]);

                ServiceManagerState.Install(Updater, "Updater", "/opt/updater", ServiceStartMode.Automatic);
                await HealthChecker().OnAfterStartup();
                // With the updater installed, the check starts it. It publishes a single state
                // change event with status Stopped.
                await Wait.Until(() => ServiceManagerState.Get(Updater).Status == ServiceControllerStatus.Running);
                Assert.Equal(new[] { "{\"Type\":\"UpdaterServiceStateChanged\",\"Data\":{\"Status\":\"Stopped\"}}" },
                    await events.GetEvents(nameof(UpdaterServiceStateChanged)));
            }
            finally
            {
                StandInState.RestoreService(Updater, before);
            }
        }

        [Fact]
        public async Task PeriodicTaskRunTimeIsKeptInTheSettingsFile()
        {
            var dir = TempDir();
            var ran = new TaskCompletionSource();
            // The interval is an hour and the wait only ten seconds, so the test relies on the
            // true argument running the task at once.
            TaskFactory(dir).Create(TimeSpan.FromHours(1)).Start(() => Task.FromResult(ran.TrySetResult()), true);
            await ran.Task.WaitAsync(TimeSpan.FromSeconds(10));

            // A new SettingsManager over the same folder reads the time back from the file. The
            // single entry must fall within the last minute.
            var times = new SettingsManager(new ServiceSettingsStorage(new TempPaths(dir))).GetPeriodicTasksTimes();
            Assert.InRange(Assert.Single(times).Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        /// <summary>
        /// Both the program data path and the version path point at the one temporary folder.
        /// </summary>
        private sealed class TempPaths(string dir) : IDirectoryPathProvider
        {
            public string GetProgramDataPath() => dir;

            public string GetServiceVersionPath() => dir;
        }

        private static string TempDir() => Directory.CreateTempSubdirectory().FullName;

        private static IPeriodicTaskFactory TaskFactory(string dir) => new PeriodicTaskFactory(new PeriodicTasksTimeManager(
            new ServicePeriodicTasksTimesStorage(new SettingsManager(new ServiceSettingsStorage(new TempPaths(dir))))));

        /// <summary>
        /// The task factory writes to its own temporary folder, while events go through the
        /// container's facade so IEventsGrpc sees them.
        /// </summary>
        private UpdaterServiceHealthChecker HealthChecker() => new UpdaterServiceHealthChecker(new Win32ServiceInformationProvider(),
            C.Resolve<IEventFacade>(), TaskFactory(TempDir()), new ServiceInstallerWrapper(), C.Resolve<IUpdaterServiceInstaller>());
    }
}
