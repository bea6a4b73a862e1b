using System.Collections.Generic;

namespace LorbeRel.Core.Interfaces.WindowsRegistry
{
    public interface IWindowsUserRepository
    {
        IEnumerable<string> GetAllWindowsUsersSIDs();
    }
}
