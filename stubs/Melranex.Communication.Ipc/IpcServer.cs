// Stand-in for the IPC library's server: serves the registered contract interfaces as JSON lines on a named pipe.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using Newtonsoft.Json.Linq;

namespace Melranex.Communication.Ipc
{
    public class IpcServer
    {
        private static readonly ILog Logger = LogProvider.GetLogger("GRPC");

        private readonly ILifetimeScope _scope;
        private readonly string _pipeName;
        private Dictionary<string, Type> _contracts;
        private CancellationTokenSource _cancellation;

        public IpcServer(ILifetimeScope scope, string pipeName)
        {
            _scope = scope;
            _pipeName = pipeName;
        }

        public void Start()
        {
            if (_cancellation != null)
            {
                return;
            }

            _contracts = FindContracts(_scope);
            _cancellation = new CancellationTokenSource();
            Logger.Info($"IPC server listens on pipe {_pipeName} for {string.Join(", ", _contracts.Keys.OrderBy(k => k))}");
            _ = AcceptLoop(_cancellation.Token);
        }

        public void Stop()
        {
            if (_cancellation == null)
            {
                return;
            }

            _cancellation.Cancel();
            _cancellation = null;
            Logger.Info($"IPC server on pipe {_pipeName} stopped");
        }

        // A contract is an interface named I...Grpc that a registration of an IPC service class exposes.
        private static Dictionary<string, Type> FindContracts(ILifetimeScope scope)
        {
            var contracts = new Dictionary<string, Type>();
            foreach (var registration in scope.ComponentRegistry.Registrations)
            {
                var implementation = registration.Activator.LimitType;
                if (!typeof(IGrpcServiceBuilder).IsAssignableFrom(implementation))
                {
                    continue;
                }

                foreach (var service in registration.Services.OfType<TypedService>())
                {
                    var type = service.ServiceType;
                    if (type.IsInterface && type.Name.EndsWith("Grpc", StringComparison.Ordinal))
                    {
                        contracts[type.Name] = type;
                    }
                }
            }

            return contracts;
        }

        private async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var stream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await stream.WaitForConnectionAsync(token);
                }
                catch (Exception e)
                {
                    stream.Dispose();
                    if (!token.IsCancellationRequested)
                    {
                        Logger.Error($"IPC server on pipe {_pipeName} failed to accept a client", e);
                    }

                    return;
                }

                _ = Task.Run(() => Serve(stream, token));
            }
        }

        private async Task Serve(NamedPipeServerStream stream, CancellationToken token)
        {
            using (stream)
            using (var reader = IpcJson.CreateReader(stream))
            using (var writer = IpcJson.CreateWriter(stream))
            {
                try
                {
                    string line;
                    while (!token.IsCancellationRequested && (line = await reader.ReadLineAsync(token)) != null)
                    {
                        await writer.WriteLineAsync(await Handle(line));
                    }
                }
                catch (Exception e) when (e is IOException || e is OperationCanceledException || e is ObjectDisposedException)
                {
                    Logger.Debug($"IPC client on pipe {_pipeName} went away: {e.Message}");
                }
            }
        }

        private async Task<string> Handle(string line)
        {
            try
            {
                var request = JObject.Parse(line);
                var service = (string)request["service"];
                var methodName = (string)request["method"];
                var args = request["args"] as JArray ?? new JArray();
                Logger.Debug($"IPC call {service}.{methodName} {args.ToString(Newtonsoft.Json.Formatting.None)}");

                if (service == null || !_contracts.TryGetValue(service, out var contract))
                {
                    return IpcJson.Error($"Unknown service '{service}'");
                }

                var method = contract.GetMethods()
                    .Concat(contract.GetInterfaces().SelectMany(i => i.GetMethods()))
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Count);
                if (method == null)
                {
                    return IpcJson.Error($"Service '{service}' has no method '{methodName}' taking {args.Count} argument(s)");
                }

                var parameters = method.GetParameters();
                var values = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                {
                    values[i] = args[i].ToObject(parameters[i].ParameterType, IpcJson.Serializer);
                }

                var implementation = _scope.Resolve(contract);
                var returned = method.Invoke(implementation, values);
                if (returned is Task task)
                {
                    await task;
                    returned = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
                }

                return IpcJson.Result(returned);
            }
            catch (Exception e)
            {
                var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Logger.Error($"IPC call failed: {line}", error);
                return IpcJson.Error(error.Message);
            }
        }
    }
}
