// Stand-in for the IPC library's discovery: the callback pipe of contract T is DraviRel\LorbeRel\<T's name>.
namespace Melranex.Communication.Ipc.Discovery
{
    public class PipeDiscovery : IPipeDiscovery
    {
        private const string PipePrefix = "DraviRel\\LorbeRel\\";

        public PipeCaller<T> GetCaller<T>() where T : class => new PipeCaller<T>(PipePrefix + typeof(T).Name);
    }
}
