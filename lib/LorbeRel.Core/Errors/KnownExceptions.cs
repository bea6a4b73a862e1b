namespace LorbeRel.Core.Errors
{
    public enum KnownExceptions
    {
        TaskCanceledException,
        OperationCanceledException,
        TimeoutException,
        HttpRequestException,
        SocketException,
        IOException,
        UnauthorizedAccessException,
        Win32Exception
    }
}
