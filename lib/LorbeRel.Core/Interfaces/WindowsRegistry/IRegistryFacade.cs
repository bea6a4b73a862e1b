using System.Collections.Generic;

namespace LorbeRel.Core.Interfaces.WindowsRegistry
{
    public interface IRegistryFacade
    {
        bool IsUpdaterProductRegistered();

        void AddUpdaterProduct(string productName, string updateUrl);

        string GetEnvironmentVariableForUsers(string variableName, IEnumerable<string> windowsUserSids);
    }
}
