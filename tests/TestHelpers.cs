using System.ServiceProcess;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorbeRel.Service.Tests
{
    // A file with a fixed place that a test changes; Dispose puts it back, or deletes it when there was none.
    internal sealed class SavedFile : IDisposable
    {
        private readonly string _path;
        private readonly byte[] _saved;

        public SavedFile(string path)
        {
            _path = path;
            _saved = File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public void Dispose()
        {
            if (_saved != null)
            {
                File.WriteAllBytes(_path, _saved);
            }
            else if (File.Exists(_path))
            {
                File.Delete(_path);
            }
        }
    }

    // The registry and service-manager stand-ins' state, as the tests read, change and put it back.
    internal static class StandInState
    {
        // The registry stand-in's file, beside the service manager's (the stand-in type clashes with the framework's here).
        private static readonly string RegistryFile = Path.Combine(Path.GetDirectoryName(ServiceManagerState.FilePath), "registry.json");

        public static JObject ReadRegistry() => File.Exists(RegistryFile) ? JObject.Parse(File.ReadAllText(RegistryFile)) : new JObject();

        // A null key removes it (the registry stand-in has no delete).
        public static void SetRegistryKey(string name, JToken key)
        {
            var keys = ReadRegistry();
            if (key == null && !keys.Remove(name))
            {
                return;
            }

            if (key != null)
            {
                keys[name] = key;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(RegistryFile));
            File.WriteAllText(RegistryFile, keys.ToString());
        }

        public static void RestoreService(string name, ServiceRecord saved)
        {
            if (ServiceManagerState.Get(name) != null)
            {
                ServiceManagerState.Uninstall(name);
            }

            if (saved != null)
            {
                ServiceManagerState.Install(saved.Name, saved.DisplayName, saved.Path, saved.StartType);
                ServiceManagerState.SetStatus(saved.Name, saved.Status);
            }
        }
    }

    internal static class Wait
    {
        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }

            Assert.True(condition());
        }
    }
}
