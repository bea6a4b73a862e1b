namespace LorbeRel.Service.RestartOnDemand
{
    /// <summary>
    /// Restarts lorberel service on demand when some action cannot be accomplished without restarting (an example)
    /// </summary>
    public interface IServiceRestartOnDemand
    {
        /// <summary>
        /// Adds a flag to restart service
        /// </summary>
        /// <seealso cref="Core.RestartOnDemand.RestartOnDemandMessageAttribute"/>
        void RequestRestart();
        /// <summary>
        /// Indicates whether service needs to be restarted to accomplish certain action
        /// </summary>
        /// <returns>true if reboot is needed for certain action to succeed</returns>
        bool ShouldRestart();

    }
}
