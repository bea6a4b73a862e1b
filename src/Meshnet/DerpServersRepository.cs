/*
 * Keeps one in-memory array of IP addresses that callers replace, read whole, read a prefix of, or
 * reset to empty.
 */
using System.Linq;
using System.Net;

namespace LorbeRel.Service.Meshnet
{
    public class DerpServersRepository : IDerpServersRepository
    {
        private IPAddress[] _derpServers;

        public DerpServersRepository()
        {
            _derpServers = new IPAddress[] { };
        }
        
        public void SetDerpServers(IPAddress[] derpServers)
        {
            _derpServers = derpServers;
        }

        public IPAddress[] GetAll()
        {
            return _derpServers;
        }

        /// <summary>
        /// Returns at most count addresses from the front: with 3 stored, Get(20) yields all 3, and
        /// a count of zero or less yields none.
        /// </summary>
        public IPAddress[] Get(int count)
        {
            return _derpServers.Take(count).ToArray();
        }

        public void CleanDerpServers()
        {
            _derpServers = new IPAddress[] { };
        }
    }
}
