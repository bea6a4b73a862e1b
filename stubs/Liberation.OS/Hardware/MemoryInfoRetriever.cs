// Stand-in for the OS helpers' memory information (registered only, nothing calls it).
namespace Liberation.OS.Hardware
{
    public interface IMemoryInfoRetriever
    {
    }

    public class MemoryInfoRetriever : IMemoryInfoRetriever
    {
    }
}
