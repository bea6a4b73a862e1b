// Stand-in for the IPC library's marker naming the contract interface T a class serves.
namespace Melranex.Communication.Ipc.Annotations
{
    public interface IGrpcService<T> : IGrpcServiceBuilder
    {
    }
}
