// Stand-in for the analytics library's threat-protection device context (registered only, nothing calls it).
namespace LibMoose.ThreatProtectionApp
{
    public interface IDeviceContextSetter
    {
    }

    public class DeviceContextSetter : IDeviceContextSetter
    {
    }
}
