using System.Threading.Tasks;

namespace LorbeRel.Core.Contracts.Interfaces.Startup
{
    public interface IBeforeShutdown
    {
        // Shutdown hooks run in ascending Weight order.
        int Weight => 0;

        Task OnBeforeShutdown();
    }
}
