/*
 * Keeps the Meshnet machine UUID as a single encrypted string in a file under the program data
 * folder. GetMachineUuid returns null when the file is absent and otherwise returns the decrypted
 * text, which is empty when decryption fails. Save encrypts the value and overwrites the file,
 * creating its folder first. Both methods take _lock, and their IO failures become
 * LorbeRelServiceException.
 */
using System;
using System.IO;
using LorbeRel.Core.Interfaces.FileInteraction;
using LorbeRel.Core.Interfaces.Meshnet;
using LorbeRel.Resources.Properties;
using LorbeRel.Service.Application;
using LorbeRel.Shared;
using IoFile = System.IO.File;
using IoPath = System.IO.Path;

namespace LorbeRel.Service.Settings.Storage.Meshnet
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class MeshnetMachineUuidStorage : IMeshnetUuidStorage
    {
        private readonly string _location;
        /// <summary>
        /// Serializes reads and writes of the file within this instance, so a read never overlaps a
        /// save made through it.
        /// </summary>
        private readonly object _lock = new();
        
        public MeshnetMachineUuidStorage(IDirectoryPathProvider pathProvider)
        {
            _location = IoPath.Combine(pathProvider.GetProgramDataPath(), "Meshnet", "meshnetIdentifier.config");
        }
        
        public string? GetMachineUuid()
        {
            lock (_lock)
            {
                try
                {
                    if (!IoFile.Exists(_location))
                        return null;
                    
                    var encrypted = IoFile.ReadAllText(_location);
                    // A null value saved earlier was encrypted to an empty string, and an empty
                    // file decrypts back to empty, so callers can get an empty string as well as
                    // null.
                    return MeshnetEncryption.Decrypt(encrypted);
                }
                catch (IOException e)
                {
                    throw new LorbeRelServiceException(string.Format(Exceptions.FailedToReadFile, _location), e);
                }
                catch (UnauthorizedAccessException e)
                {
                    throw new LorbeRelServiceException(string.Format(Exceptions.FailedToReadFile, _location), e);
                }
            }
        }
        
        public void Save(string key)
        {
            lock (_lock)
            {
                try
                {
                    FileUtils.CreateFolderIfNonExisting(_location);
                    IoFile.WriteAllText(_location, MeshnetEncryption.Encrypt(key));
                }
                catch (IOException)
                {
                    throw new LorbeRelServiceException("Unable to save meshnet machine UUID");
                }
            }
        }

        /// <summary>
        /// Any failure from the delete becomes LorbeRelServiceException carrying only the original
        /// message text.
        /// </summary>
        public void DeleteUuid()
        {
            try
            {
                FileUtils.DeleteFileSafe(_location);
            }
            catch (Exception e)
            {
                throw new LorbeRelServiceException("Failed to delete Meshnet UUID: " + e.Message);
            }
        }
    }
}
