/*
 * Records a one-way restart request: once RequestRestart is called, ShouldRestart returns true for
 * the life of the instance.
 */
using LorbeRel.Core.Interfaces.Settings;

namespace LorbeRel.Service.RestartOnDemand
{
    public class ServiceRestartOnDemand : IServiceRestartOnDemand
    {
        private bool _shouldRestart;

        public void RequestRestart()
        {
            _shouldRestart = true;
        }

        public bool ShouldRestart()
        {
            return _shouldRestart;
        }
    }
}
