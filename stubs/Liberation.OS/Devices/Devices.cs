// Stand-in for the OS helpers' device namespace: the service imports it but uses none of its types.
namespace Liberation.OS.Devices
{
}
