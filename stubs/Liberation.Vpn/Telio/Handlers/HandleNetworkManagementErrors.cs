// Stand-in for the libtelio network-management error handler; registered only, the service calls none of it.
namespace Liberation.Vpn.Telio.Handlers
{
    public class HandleNetworkManagementErrors : IHandleNetworkManagementErrors
    {
    }
}
