/*
 * Stores relay server addresses as IPAddress arrays that can be replaced, cleared, or read whole
 * or limited to a count.
 */
using System.Net;

namespace LorbeRel.Service.Meshnet
{
    public interface IDerpServersRepository
    {
        void SetDerpServers(IPAddress[] derpServers);
        IPAddress[] GetAll();
        IPAddress[] Get(int count);
        void CleanDerpServers();
    }
}
