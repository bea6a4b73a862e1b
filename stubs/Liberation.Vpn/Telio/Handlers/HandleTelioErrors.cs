// Stand-in for the libtelio error handler; registered only, the service calls none of it.
namespace Liberation.Vpn.Telio.Handlers
{
    public class HandleTelioErrors : IHandleTelioErrors
    {
    }
}
