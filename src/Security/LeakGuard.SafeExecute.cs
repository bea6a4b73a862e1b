using System;

namespace LorbeRel.Service.Security
{
    public partial class LeakGuard
    {
        // Only the expected exception type is contained; anything else propagates to the caller.
        private void SafeExecute<TException>(Action action, Action fallback = null) where TException : Exception
        {
            try
            {
                action();
            }
            catch (TException e)
            {
                _logger.Error($"{typeof(TException).Name} in leak protection", e);
                ReportDetailedException(action.Method.Name, e);
                fallback?.Invoke();
            }
        }
    }
}
