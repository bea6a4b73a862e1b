// Stand-in for the Windows service manager's database: services (name, display name, path, start type, status) in one JSON file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace System.ServiceProcess
{
    public class ServiceRecord
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Path { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ServiceStartMode StartType { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ServiceControllerStatus Status { get; set; }
    }

    public static class ServiceManagerState
    {
        private static readonly object Sync = new object();
        private static readonly ILog Logger = LogProvider.GetLogger("ServiceManagerStandIn");

        public static string FilePath => System.IO.Path.Combine(Microsoft.Win32.Registry.StateFolder, "services.json");

        public static IReadOnlyList<ServiceRecord> GetAll()
        {
            lock (Sync)
            {
                return Load();
            }
        }

        public static ServiceRecord Get(string name)
        {
            lock (Sync)
            {
                return Find(Load(), name);
            }
        }

        public static void Install(string name, string displayName, string path, ServiceStartMode startType)
        {
            Logger.Info($"Install(\"{name}\", \"{displayName}\", \"{path}\", {startType})");
            lock (Sync)
            {
                var services = Load();
                // An existing service of the same name is silently replaced here. The Windows
                // service manager refuses to create a service whose name is already installed.
                services.RemoveAll(s => Matches(s, name));
                services.Add(new ServiceRecord
                {
                    Name = name,
                    DisplayName = displayName,
                    Path = path,
                    StartType = startType,
                    Status = ServiceControllerStatus.Stopped
                });
                Save(services);
            }
        }

        public static bool Uninstall(string name)
        {
            Logger.Info($"Uninstall(\"{name}\")");
            lock (Sync)
            {
                var services = Load();
                var removed = services.RemoveAll(s => Matches(s, name)) > 0;
                Save(services);
                return removed;
            }
        }

        public static bool SetStartType(string name, bool auto)
        {
            Logger.Info($"SetStartType(\"{name}\", {auto})");
            return Update(name, s => s.StartType = auto ? ServiceStartMode.Automatic : ServiceStartMode.Manual);
        }

        public static bool SetStatus(string name, ServiceControllerStatus status)
        {
            Logger.Info($"SetStatus(\"{name}\", {status})");
            // The status changes at once. Windows services pass through StartPending or
            // StopPending first.
            return Update(name, s => s.Status = status);
        }

        private static bool Update(string name, Action<ServiceRecord> change)
        {
            lock (Sync)
            {
                var services = Load();
                var service = Find(services, name);
                if (service == null)
                {
                    return false;
                }

                change(service);
                Save(services);
                return true;
            }
        }

        private static bool Matches(ServiceRecord service, string name) => string.Equals(service.Name, name, StringComparison.OrdinalIgnoreCase);

        private static ServiceRecord Find(List<ServiceRecord> services, string name) => services.FirstOrDefault(s => Matches(s, name));

        private static List<ServiceRecord> Load()
        {
            var file = FilePath;
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<ServiceRecord>>(File.ReadAllText(file)) ?? new List<ServiceRecord>() : new List<ServiceRecord>();
        }

        private static void Save(List<ServiceRecord> services)
        {
            var file = FilePath;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(services, Formatting.Indented));
        }
    }
}
