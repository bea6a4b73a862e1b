using System.Threading.Tasks;

namespace LorbeRel.Core.Contracts.Interfaces.Startup
{
    public interface IAfterStartup
    {
        Task OnAfterStartup();
    }
}
