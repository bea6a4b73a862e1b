// Stand-in for the analytics library: sets the device context of the analytics events.
namespace LibMoose.LorbeRelApp.Interfaces
{
    public interface ILorbeRelAppDeviceContextSetter
    {
        void Set();
    }
}
