/*
 * Tests remote config, feature config and file downloads against local HTTP servers. Each test
 * starts one or more LocalServer instances and maps request paths to a status and body. It then
 * asserts on the returned values and on the requests each server recorded. Downloader builds a
 * FileDownloader whose base URLs are tried in the order given, so a test can line up dead, failing
 * and working servers. Each test gets its own temp folder, deleted in Dispose, and the shared
 * remote.json under CommonApplicationData is captured before the test and put back afterwards.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FeatureConfig;
using FeatureConfig.Core.Model;
using LorbeRel.FeatureConfig;
using LorbeRel.Infrastructure.Certificates;
using LorbeRel.Infrastructure.Downloads;
using LorbeRel.Infrastructure.HttpHandlers;
using LorbeRel.Infrastructure.Parallel;
using LorbeRel.Infrastructure.Resiliency;
using LorbeRel.Infrastructure.Windows.Certificates;
using LorbeRel.Infrastructure.Windows.HttpHandlers;
using LorbeRel.Service.FeatureConfig;
using LorbeRel.Service.RemoteConfig;
using LorbeRel.Service.SelfHealing;
using Xunit;

namespace LorbeRel.Service.Tests
{
    public class DownloadsTests : IDisposable
    {
        /// <summary>
        /// This is where the config manager keeps its local copy: the first test reads this file
        /// and deletes it, so its earlier content must be captured by _savedRemoteJson.
        /// </summary>
        private static readonly string RemoteJson = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "remote.json");

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lorberel-downloads-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This is built with the instance, before the test body runs, so it captures remote.json
        /// as it was before the test changed it.
        /// </summary>
        private readonly SavedFile _savedRemoteJson = new SavedFile(RemoteJson);

        public DownloadsTests() => Directory.CreateDirectory(_dir);

        // The local copy remote.json has a fixed place: put back what was there.
        public void Dispose()
        {
            Directory.Delete(_dir, true);
            _savedRemoteJson.Dispose();
        }

        [Fact]
        public async Task RemoteConfigComesFromTheServerThenTheLocalCopyThenAnEmptyMap()
        {
            // This server is not in a using block because it is disposed partway through to make
            // the server unreachable.
            var server = new LocalServer();
            // A duration of 0 minutes expires at once, so every call asks the sources again.
            server.Files["/configs/remote.json"] = (200, "{\"k\":\"remote\",\"remoteConfigCacheDurationMinutes\":\"0\"}");
            var manager = new CdnBasedConfigManager(new RemoteConfigProvider(Downloader(out _, server.Url)), new LocalConfigManager());

            // The first call fetches from the server and writes the local copy, stamped with the
            // retrieval date.
            Assert.Equal("remote", await manager.GetValue("k", "default"));
            Assert.Contains("RemoteSettingsRetrievalDate", File.ReadAllText(RemoteJson));

            // An empty remote map counts as a failure and leaves the local copy as it was.
            server.Files["/configs/remote.json"] = (200, "{}");
            Assert.Equal("remote", await manager.GetValue("k", "default"));
            // Two requests show that the 0-minute duration made the second call fetch again
            // instead of reusing the first map.
            Assert.Equal(2, server.Requests.Count);
            Assert.Contains("\"remote\"", File.ReadAllText(RemoteJson));

            server.Dispose();
            File.Delete(RemoteJson);
            // With the server gone and the local copy deleted, neither source answers, so the
            // caller's default comes back.
            Assert.Equal("default", await manager.GetValue("k", "default"));
        }

        [Fact]
        public async Task RemoteConfigIsNotFetchedAgainWithinItsCacheDuration()
        {
            using var server = new LocalServer();
            server.Files["/configs/remote.json"] = (200, "{\"k\":\"v\",\"remoteConfigCacheDurationMinutes\":\"60\"}");
            var provider = new RemoteConfigProvider(Downloader(out _, server.Url));
            var manager = new CdnBasedConfigManager(provider, new LocalConfigManager());

            Assert.Equal("v", await manager.GetValue("k", "default"));
            // A key missing from the cached map falls back to the default without another fetch,
            // as the single request below confirms.
            Assert.Equal("default", await manager.GetValue("missing", "default"));
            Assert.Single(server.Requests);
        }

        [Fact]
        public async Task DownloadRotatesPastAFailingAndAnErroringBaseUrlAndStaysOnTheWorkingOne()
        {
            using var erroring = new LocalServer();
            using var working = new LocalServer();
            erroring.Files["/configs/a.txt"] = (500, "");
            working.Files["/configs/a.txt"] = (200, "body");
            // No server is started on this port, so requests to it fail to connect.
            var dead = $"http://127.0.0.1:{LocalServer.FreePort()}/";
            // The order matters: the downloader reaches the working server only after passing the
            // dead and the erroring base URLs.
            var downloader = Downloader(out _, dead, erroring.Url, working.Url);

            Assert.Equal("body", await downloader.GetFileContentAsync("configs/a.txt"));
            // The second call goes straight to the working URL, which is why the erroring server
            // saw one request and the working server saw two.
            Assert.Equal("body", await downloader.GetFileContentAsync("configs/a.txt"));
            Assert.Single(erroring.Requests);
            Assert.Equal(2, working.Requests.Count);
        }

        [Fact]
        public async Task NotFoundDoesNotRotateAndAChangingVpnKeepsTheBaseUrl()
        {
            using var missing = new LocalServer();
            using var working = new LocalServer();
            working.Files["/configs/a.txt"] = (200, "body");
            // The missing server has no entry for the path, so it answers not found, and the
            // download fails without moving on to the working server.
            var downloader = Downloader(out var handler, missing.Url, working.Url);

            await Assert.ThrowsAsync<HttpRequestException>(() => downloader.GetFileContentAsync("configs/a.txt"));
            Assert.Empty(working.Requests);

            // Disposing the first server makes its URL unreachable. With VpnChangingConnection
            // set, the handler still does not rotate, so the working server again gets no
            // requests.
            missing.Dispose();
            handler.VpnChangingConnection = true;
            await Assert.ThrowsAsync<HttpRequestException>(() => downloader.GetFileContentAsync("configs/a.txt"));
            Assert.Empty(working.Requests);
        }

        [Fact]
        public async Task FeatureConfigIsReadFromItsCacheAndFetchedAgainAfterAChannelUpdate()
        {
            using var server = new LocalServer();
            server.Files["/feature-configs/beta/LorbeRelService.json"] = (200, "{\"tp_av_whitelisting_enabled\":false}");
            // This seeds the cache for the default channel with the opposite value to the server's
            // beta file, so the assertions show which source answered.
            Directory.CreateDirectory(Path.Combine(_dir, "default"));
            File.WriteAllText(Path.Combine(_dir, "default", "LorbeRelService.json"), "{\"tp_av_whitelisting_enabled\":true}");
            var config = new FeatureConfigFactoryBuilder()
                .WithFileProvider(new FeatureConfigFileProvider(Downloader(out _, server.Url)))
                .WithAppEnvironment("default", "1.0.0")
                .WithFileBackedCache(_dir)
                .WithConfigSettings(new ConfigSettings { RefreshTimeSpan = TimeSpan.FromMinutes(5) })
                .Build()
                .Create("LorbeRelService");
            var serviceConfig = new LorbeRelServiceFeatureConfig(config);

            Assert.True(await serviceConfig.IsTPAvWhiteListingEnabled());
            Assert.Empty(server.Requests);

            // Switching to the beta channel makes the next read fetch that channel's file and
            // store it in its own subfolder under _dir.
            new FeatureConfigChannelUpdater(new[] { config }).SetUpdateChannels("beta");
            Assert.False(await serviceConfig.IsTPAvWhiteListingEnabled());
            Assert.Equal(new[] { "/feature-configs/beta/LorbeRelService.json" }, server.Requests);
            Assert.True(File.Exists(Path.Combine(_dir, "beta", "LorbeRelService.json")));
        }

        [Fact]
        public async Task ClearFeatureConfigsForUserDeletesTheFolderAndReportsWhetherOneWasThere()
        {
            // _dir stands for the user root here, and the call receives it as that root.
            var folder = Path.Combine(_dir, "LorbeRel", "FeatureConfigs", "default");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "SharedConfig.json"), "{}");
            var grpc = new SelfHealingGrpc();

            Assert.True(await grpc.ClearFeatureConfigsForUser(_dir));
            Assert.False(Directory.Exists(Path.Combine(_dir, "LorbeRel", "FeatureConfigs")));
            // Only the FeatureConfigs folder goes; its LorbeRel parent is kept.
            Assert.True(Directory.Exists(Path.Combine(_dir, "LorbeRel")));
            // With nothing left to delete, the second call reports false.
            Assert.False(await grpc.ClearFeatureConfigsForUser(_dir));
        }

        // The downloader as the container builds it, with the base URLs handed to the rotator.
        private static FileDownloader Downloader(out ResiliencyHandlerWithRotator handler, params string[] baseUrls)
        {
            // The base URLs are passed to the rotator as one comma-separated string, in the order
            // given.
            var rotator = new ResiliencyUrlRotator(string.Join(",", baseUrls), "downloads");
            var resiliencyHandler = new ResiliencyHandlerWithRotator(rotator, new SequentialTaskFactory(), TimeSpan.FromSeconds(10),
                new ResiliencyHandlerExceptionValidator());
            // The handler is exposed so a test can set VpnChangingConnection on the same instance
            // the downloader uses.
            handler = resiliencyHandler;
            // Each factory call returns the one shared resiliencyHandler, so state set on it
            // through the out parameter reaches every request.
            return new FileDownloader(rotator, null,
                new CertificatesValidationHandler(new CertificateValidator(new EmbeddedCertificatesRepository())),
                () => resiliencyHandler, () => new DnsResolvingHandler(), () => new LoggingHandler());
        }
    }
}
