using System;
using System.Collections.Generic;
using LorbeRel.Core.Interfaces.WindowsRegistry;

namespace LorbeRel.Infrastructure.WindowsRegistry
{
    public class WindowsUserRepository : IWindowsUserRepository
    {
        // The user SIDs are the subkeys of HKEY_USERS; the registry stand-in can read values but not
        // list subkeys, so no user is known here.
        public IEnumerable<string> GetAllWindowsUsersSIDs()
        {
            return Array.Empty<string>();
        }
    }
}
