/*
 * Starts the service in three ways: the real container resolving each registration, an IpcServer
 * on a unique pipe answering the IpcClient program, and the built service program run with dotnet.
 * Client runs the IpcClient program in-process and returns its exit code and trimmed printed
 * output, by swapping Console.Out for the call. RunProgram starts the service, polls
 * IsServiceReady, hands the process to the test and kills it if it is still running.
 */
using System.IO.Pipes;
using Autofac;
using Autofac.Core;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.Logging;
using LorbeRel.Infrastructure.WindowsRegistry;
using Melranex.Communication.Ipc;
using Melranex.Communication.Ipc.Discovery;
using Xunit;

// The tests share the stand-ins' files, the settings file, the pipe names and the Console the IPC client writes to.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorbeRel.Service.Tests
{
    /// <summary>
    /// Contract for the callback test: the IpcClient listens under this name and prints each call
    /// it receives.
    /// </summary>
    public interface ITestCallbackGrpc
    {
        Task Notify(string message, int count);
    }

    public class ServiceStartTests
    {
        [Fact]
        public void EveryRegisteredServiceResolvesFromTheRealContainer()
        {
            using var container = ServiceContainerBuilder.Build();
            var failures = new List<string>();
            // Every typed service of every registration is resolved. Failures are collected with
            // the innermost message, so one run lists every broken registration instead of
            // stopping at the first.
            foreach (var registration in container.Container.ComponentRegistry.Registrations)
            {
                foreach (var service in registration.Services.OfType<IServiceWithType>())
                {
                    try
                    {
                        container.Container.ResolveService((Autofac.Core.Service)service);
                    }
                    catch (Exception e)
                    {
                        failures.Add($"{service.ServiceType}: {e.GetBaseException().Message}");
                    }
                }
            }

            Assert.Empty(failures);
        }

        [Fact]
        public async Task IpcServerAnswersACallAndAFailingCallAndKeepsServing()
        {
            using var container = ServiceContainerBuilder.Build();
            var pipe = "LorbeRelTest-" + Guid.NewGuid().ToString("N");
            var server = new IpcServer(container.Container, pipe);
            server.Start();
            try
            {
                var (rc, reply) = await Client("--pipe", pipe, "call", "ISessionGrpc", "GetSession", "false");
                Assert.Equal(0, rc);
                // A good call exits 0 with a JSON reply holding a 36-character GUID.
                Assert.Matches("^\\{\"result\":\"[0-9a-f-]{36}\"\\}$", reply);

                (rc, reply) = await Client("--pipe", pipe, "call", "ISessionGrpc", "NoSuchMethod");
                // An unknown method exits 1 with an error object. The next call still succeeds, so
                // a failing call does not stop the server.
                Assert.Equal(1, rc);
                Assert.Contains("\"error\"", reply);

                (rc, _) = await Client("--pipe", pipe, "call", "ISessionGrpc", "GetSession", "true");
                Assert.Equal(0, rc);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task CallbackReachesTheClientListeningOnTheContractPipe()
        {
            var output = new StringWriter();
            var original = Console.Out;
            // Synchronized, because the listening client writes from its own task while the loop
            // reads the output.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                // Not awaited, since listen keeps running. Notify is sent every 100 ms, at most 50
                // times, until the listener has printed it, because the listener may not be up
                // yet.
                _ = Task.Run(() => IpcClient.Program.Main(new[] { "listen", nameof(ITestCallbackGrpc) }));
                var caller = new PipeDiscovery().GetCaller<ITestCallbackGrpc>();
                for (var i = 0; i < 50 && !output.ToString().Contains("Notify"); i++)
                {
                    await caller.InvokeFirst(c => c.Notify("connected", 3));
                    await Task.Delay(100);
                }
            }
            finally
            {
                Console.SetOut(original);
            }

            // Each received call is printed as JSON holding the service, the method and the
            // arguments in order.
            Assert.Contains("{\"service\":\"ITestCallbackGrpc\",\"method\":\"Notify\",\"args\":[\"connected\",3]}", output.ToString());
        }

        [Fact]
        public async Task ProgramServesItsPipeAndRunsTheShutdownHooksOnSigterm()
        {
            // The ${shortdate} placeholder is replaced with today's yyyy-MM-dd to name today's
            // file. Its current length marks where this run's lines begin.
            var log = ServiceLogsPaths.GetServiceLogsPath().Replace("${shortdate}", $"{DateTime.Now:yyyy-MM-dd}");
            var offset = File.Exists(log) ? new FileInfo(log).Length : 0;
            var registry = new WindowsRegistryFacade();
            registry.AddUpdaterProduct("LorbeRel", "");

            await RunProgram(async service =>
            {
                Assert.Matches("^\\{\"result\":\"[0-9a-f-]{36}\"\\}$", (await Client("call", "ISessionGrpc", "GetSession", "false")).Item2);
                // The updater checks run at start: the health check's events are kept for the app, the product gets registered.
                var events = "";
                // Up to 50 polls, 100 ms apart. Replies are appended because each
                // GetUnprocessedEvents call hands out only events not yet taken.
                for (var i = 0; i < 50 && !(events.Contains("UpdaterService") && registry.IsUpdaterProductRegistered()); i++)
                {
                    events += (await Client("call", "IEventsGrpc", "GetUnprocessedEvents")).Item2;
                    await Task.Delay(100);
                }

                // The events arrive as JSON strings inside the result, so their quotes appear
                // escaped.
                Assert.Contains("{\\\"Type\\\":\\\"UpdaterService", events);
                Assert.True(registry.IsUpdaterProductRegistered());

                // SIGTERM is sent through kill. Exit code 0 within a minute, and the log lines
                // checked afterwards, show the shutdown path ran.
                System.Diagnostics.Process.Start("kill", $"-TERM {service.Id}").WaitForExit();
                Assert.True(service.WaitForExit(60000));
                Assert.Equal(0, service.ExitCode);
            });

            // FileShare.ReadWrite lets the log be opened even while another handle writes to it.
            // Reading from the saved offset checks only this run's lines.
            using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            var written = reader.ReadToEnd();
            Assert.Contains("Finished before-shutdown hook", written);
            Assert.EndsWith("Service stopped", written.TrimEnd());
        }

        [Fact]
        public async Task ProgramReportsItsVersionReadinessLogsAndMemoryAndCrashesOnRequest()
        {
            await RunProgram(async service =>
            {
                var version = typeof(Service).Assembly.GetName().Version;
                // The reply must carry the version of the assembly that defines Service.
                Assert.Equal($"{{\"result\":\"{version}\"}}", (await Client("call", "IServiceVersionInformationGrpc", "GetVersion")).Item2);
                Assert.Equal("{\"result\":true}", (await Client("call", "IServiceChannelStatusGrpc", "IsServiceReady")).Item2);
                Assert.Contains("Service started", (await Client("call", "IServiceChannelStatusGrpc", "GetServiceLogs")).Item2);
                Assert.Matches("^\\{\"result\":[1-9][0-9]*\\}$", (await Client("call", "IProcessDiagnosticsGrpc", "GetRamUsageWithCurrentProcess")).Item2);

                // The crash request makes the process exit on its own with a nonzero code.
                await Client("call", "IServiceCrashSimulatorGrpc", "SimulateServiceCrash");
                Assert.True(service.WaitForExit(30000));
                Assert.NotEqual(0, service.ExitCode);
            });
        }

        // The service program as built beside the tests, from the moment it answers on its pipe; killed if a test leaves it running.
        private static async Task RunProgram(Func<System.Diagnostics.Process, Task> test)
        {
            using var service = System.Diagnostics.Process.Start("dotnet", Path.Combine(AppContext.BaseDirectory, "LorbeRel.Service.dll"));
            try
            {
                // Up to 120 tries, 500 ms apart, until IsServiceReady exits with 0. The test runs
                // afterwards even if the service never became ready.
                for (var i = 0; i < 120 && (await Client("call", "IServiceChannelStatusGrpc", "IsServiceReady")).Item1 != 0; i++)
                {
                    await Task.Delay(500);
                }

                await test(service);
            }
            finally
            {
                // Only a process still running is killed, and it is waited for so it is gone
                // before the next test.
                if (!service.HasExited)
                {
                    service.Kill();
                    service.WaitForExit();
                }
            }
        }

        private static async Task<(int, string)> Client(params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            // Console.Out is swapped for this call only and restored in finally, even if the
            // client throws.
            Console.SetOut(output);
            try
            {
                var rc = await IpcClient.Program.Main(args);
                return (rc, output.ToString().Trim());
            }
            finally
            {
                Console.SetOut(original);
            }
        }
    }
}
