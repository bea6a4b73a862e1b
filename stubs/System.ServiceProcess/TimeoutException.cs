// Stand-in for the Windows service manager's wait timeout exception (thrown by ServiceController.WaitForStatus).
namespace System.ServiceProcess
{
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message)
            : base(message)
        {
        }
    }
}
