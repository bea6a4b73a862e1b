// Stand-in for the IPC library's callback caller: calls the app's callback pipe with JSON lines; logs only when nobody listens.
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Melranex.Communication.Ipc.Discovery
{
    public class PipeCaller<T> where T : class
    {
        private const int ConnectTimeoutMilliseconds = 500;
        private static readonly ILog Logger = LogProvider.GetLogger("GRPC");

        private readonly string _pipeName;

        public PipeCaller(string pipeName)
        {
            _pipeName = pipeName;
        }

        public async Task InvokeFirst(Func<T, Task> call)
        {
            var stream = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                await stream.ConnectAsync(ConnectTimeoutMilliseconds);
            }
            catch (Exception e) when (e is TimeoutException || e is IOException || e is UnauthorizedAccessException)
            {
                stream.Dispose();
                Logger.Info($"No callback client listens on pipe {_pipeName}; call skipped");
                return;
            }

            // A client that goes away also breaks the final flush when the writer is disposed.
            try
            {
                using (stream)
                using (var reader = IpcJson.CreateReader(stream))
                using (var writer = IpcJson.CreateWriter(stream))
                {
                    var proxy = DispatchProxy.Create<T, PipeCallProxy>();
                    var callProxy = (PipeCallProxy)(object)proxy;
                    callProxy.Service = typeof(T).Name;
                    callProxy.Reader = reader;
                    callProxy.Writer = writer;
                    await call(proxy);
                }
            }
            catch (Exception e) when (e is IOException || e is IpcCallException)
            {
                Logger.Error($"Callback on pipe {_pipeName} failed", e);
            }
        }
    }

    public class PipeCallProxy : DispatchProxy
    {
        internal string Service { get; set; }

        internal StreamReader Reader { get; set; }

        internal StreamWriter Writer { get; set; }

        // Every callback contract method returns a plain Task: the reply's task is it.
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            IpcJson.CallAsync(Reader, Writer, Service, targetMethod.Name, args);
    }
}
