// Stand-in for the IPC library's discovery of the app's callback pipes.
namespace Melranex.Communication.Ipc.Discovery
{
    public interface IPipeDiscovery
    {
        PipeCaller<T> GetCaller<T>() where T : class;
    }
}
