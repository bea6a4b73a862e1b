// Stand-in for the restarter client interface (asks the restarter helper to restart the service).
namespace Restarter.Client
{
    public interface IServiceRestarter
    {
        bool Restart();
    }
}
