// Stand-in for the IPC library's marker of classes that can be served on the pipe.
namespace Melranex.Communication.Ipc.Annotations
{
    public interface IGrpcServiceBuilder
    {
    }
}
