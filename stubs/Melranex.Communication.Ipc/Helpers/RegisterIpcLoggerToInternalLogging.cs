// Stand-in for the IPC library's logging hook-up: the pipe server already logs to the "GRPC" logger, so this only logs.
using Melranex.Logging;

namespace Melranex.Communication.Ipc.Helpers
{
    public static class RegisterIpcLoggerToInternalLogging
    {
        public static void SetupLoggerAndIpcPipes()
        {
            LogProvider.GetLogger("GRPC").Info("IPC logging goes to the GRPC logger");
        }
    }
}
