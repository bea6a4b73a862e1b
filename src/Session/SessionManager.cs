/*
 * Holds two independent random GUIDs, one for the session and one for the connection, which
 * callers can read or replace.
 */
using System;

namespace LorbeRel.Service.Session
{
    public class SessionManager
    {
        private Guid _sessionGuid;
        private Guid _connectionSessionGuid;
        /// <summary>
        /// One lock guards both fields. A Guid is a 16-byte struct whose assignment is not atomic,
        /// so the lock keeps readers from seeing a half-written value.
        /// </summary>
        private readonly object _instanceLock = new object();

        public SessionManager()
        {
            _sessionGuid = Guid.NewGuid();
            _connectionSessionGuid = Guid.NewGuid();
        }

        public Guid GetGuid(bool isConnection = false)
        {
            lock (_instanceLock)
            {
                return isConnection ? _connectionSessionGuid : _sessionGuid;
            }
        }

        public Guid CreateNewGuid(bool isConnection = false)
        {
            lock (_instanceLock)
            {
                if (isConnection)
                {
                    _connectionSessionGuid = Guid.NewGuid();
                    return _connectionSessionGuid;
                }
                _sessionGuid = Guid.NewGuid();
                return _sessionGuid;
            }
        }
    }
}
