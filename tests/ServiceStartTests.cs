using System.IO.Pipes;
using Autofac;
using Autofac.Core;
using LorbeRel.Service.Configuration;
using Melranex.Communication.Ipc;
using Melranex.Communication.Ipc.Discovery;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorbeRel.Service.Tests
{
    public interface ITestCallbackGrpc
    {
        Task Notify(string message, int count);
    }

    // Console output is captured by the IPC client calls, so these tests do not run in parallel with others.
    [Collection("Console")]
    public class ServiceStartTests
    {
        [Fact]
        public void EveryRegisteredServiceResolvesFromTheRealContainer()
        {
            using var container = ServiceContainerBuilder.Build();
            var failures = new List<string>();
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
                Assert.Matches("^\\{\"result\":\"[0-9a-f-]{36}\"\\}$", reply);

                (rc, reply) = await Client("--pipe", pipe, "call", "ISessionGrpc", "NoSuchMethod");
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
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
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

            Assert.Contains("{\"service\":\"ITestCallbackGrpc\",\"method\":\"Notify\",\"args\":[\"connected\",3]}", output.ToString());
        }

        private static async Task<(int, string)> Client(params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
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
