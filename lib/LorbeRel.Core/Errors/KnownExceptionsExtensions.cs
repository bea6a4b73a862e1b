namespace LorbeRel.Core.Errors
{
    public static class KnownExceptionsExtensions
    {
        public static KnownExceptions[] DefaultIgnoredExceptions { get; } =
        {
            KnownExceptions.TaskCanceledException,
            KnownExceptions.OperationCanceledException,
            KnownExceptions.TimeoutException,
            KnownExceptions.HttpRequestException,
            KnownExceptions.SocketException
        };
    }
}
