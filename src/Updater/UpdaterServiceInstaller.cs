/*
 * Runs the bundled updater setup executable silently and turns the outcome into an event: missing
 * file, unknown result, non-zero exit code or success. Results go out only through
 * IEventFacade.Publish, and Install itself returns normally in each of these cases.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Files;
using LorbeRel.Core.Interfaces.Shell;
using Liberation.Configuration;
using LorbeRel.Core.Models.Updates;

namespace LorbeRel.Service.Updater
{
    public class UpdaterServiceInstaller : IUpdaterServiceInstaller
    {
        private readonly IFileIO _fileIO;
        private readonly ISandboxAssembliesCacheProvider _assembliesCacheProvider;
        private readonly IEventFacade _eventFacade;
        private readonly IMelranexProcessLauncher _processLauncher;
        
        public UpdaterServiceInstaller(IFileIO fileIO, ISandboxAssembliesCacheProvider assembliesCacheProvider, 
            IMelranexProcessLauncher processLauncher, IEventFacade eventFacade)
        {
            _fileIO = fileIO;
            _assembliesCacheProvider = assembliesCacheProvider;
            _processLauncher = processLauncher;
            _eventFacade = eventFacade;
        }

        public async Task Install()
        {
            var setupPath = GetUpdaterSetupPath();
            // A missing setup file is published as a failure with code -1, and the process is
            // never started.
            if (!_fileIO.Exists(setupPath))
            {
                await _eventFacade.Publish(new UpdaterServiceInstallFailed("Setup file does not exist", -1));
                return;
            }
            
            // Waits for the setup process to finish. The launcher returns a nullable code, and a
            // null result is treated as an unknown error below.
            var returnCode = _processLauncher.LaunchWithValidationAndWait(setupPath,
                "/VERYSILENT /RESTARTAPPLICATIONS /CLOSEAPPLICATIONS");

            await HandleReturnCode(returnCode);
        }

        /// <summary>
        /// Example: null publishes "Unknown error" with -1 (the ?? always yields -1 in that
        /// branch), 0 publishes success, and 5 publishes "Error code" with 5.
        /// </summary>
        private async Task HandleReturnCode(int? returnCode)
        {
            switch (returnCode)
            {
                case null:
                    await _eventFacade.Publish(new UpdaterServiceInstallFailed("Unknown error", returnCode ?? -1));
                    break;
                case 0:
                    await _eventFacade.Publish(new UpdaterServiceInstallSucceeded());
                    break;
                default:
                    await _eventFacade.Publish(new UpdaterServiceInstallFailed("Error code", returnCode.Value));
                    break;
            }
        }

        private string GetUpdaterSetupPath()
        {
            // For an entry directory D the result is D\..\Extras\MelranexUpdaterSetup.exe, an
            // Extras folder beside D. Path.Combine leaves the ".." segment unresolved.
            return Path.Combine(_assembliesCacheProvider.EntryAssemblyDirectory(), "..\\Extras",
                "MelranexUpdaterSetup.exe");
        }
    }
}
