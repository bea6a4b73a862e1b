/*
 * Runs the lifecycle hooks resolved from the container in three stages: after init, after startup
 * and before shutdown. Each stage awaits its hooks one at a time and logs the start and end of
 * each by the hook's type name. A failing hook is logged, and the stage goes on without passing
 * the failure to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;

namespace LorbeRel.Startup
{
    public class StartupRunner
    {
        private static readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        private readonly IEnumerable<IAfterInit> _afterInitHooks;
        private readonly IEnumerable<IAfterStartup> _afterStartupHooks;
        private readonly IEnumerable<IBeforeShutdown> _beforeShutdownHooks;

        public StartupRunner(
            IEnumerable<IAfterInit> afterInitHooks,
            IEnumerable<IAfterStartup> afterStartupHooks,
            IEnumerable<IBeforeShutdown> beforeShutdownHooks)
        {
            _afterInitHooks = afterInitHooks;
            _afterStartupHooks = afterStartupHooks;
            _beforeShutdownHooks = beforeShutdownHooks;
        }

        public Task RunAfterInit()
        {
            return Run(_afterInitHooks, hook => hook.OnAfterInit(), "after-init");
        }

        public Task RunAfterStartup()
        {
            return Run(_afterStartupHooks, hook => hook.OnAfterStartup(), "after-startup");
        }

        public Task RunBeforeShutdown()
        {
            // Shutdown hooks run by ascending Weight. OrderBy is stable, so hooks with equal
            // weights keep their resolution order. Weights 10, 0 and 5 run as 0, 5, 10.
            return Run(_beforeShutdownHooks.OrderBy(WeightOf), hook => hook.OnBeforeShutdown(), "before-shutdown");
        }

        // One failing hook must not keep the others from running.
        private static async Task Run<THook>(IEnumerable<THook> hooks, Func<THook, Task> run, string stage)
        {
            foreach (var hook in hooks)
            {
                var name = hook.GetType().Name;
                try
                {
                    _logger.Info($"Running {stage} hook {name}");
                    // This call sits inside the try, so both a synchronous throw from the hook and
                    // a faulted task are caught.
                    await run(hook);
                    _logger.Info($"Finished {stage} hook {name}");
                }
                catch (Exception e)
                {
                    _logger.Error($"The {stage} hook {name} failed", e);
                }
            }
        }

        private static int WeightOf(IBeforeShutdown hook)
        {
            return hook.Weight;
        }
    }
}
