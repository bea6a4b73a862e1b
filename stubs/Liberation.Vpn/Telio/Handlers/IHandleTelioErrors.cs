// Stand-in for the libtelio error handler contract; registered only, the service calls none of it.
namespace Liberation.Vpn.Telio.Handlers
{
    public interface IHandleTelioErrors
    {
    }
}
