/*
 * Stores the Meshnet keys and user id as a three-line text file under the program data folder,
 * with each line passed through MeshnetEncryption. GetKeys returns null when the file is missing
 * or does not split into exactly three lines, and otherwise decrypts each line. Save writes the
 * lines in the same order that GetKeys reads them. Read failures, IO failures while writing and
 * delete failures all surface as LorbeRelServiceException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LorbeRel.Core.Interfaces.FileInteraction;
using LorbeRel.Core.Interfaces.Meshnet;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Resources.Properties;
using LorbeRel.Service.Application;
using LorbeRel.Shared;
using IoFile = System.IO.File;
using IoPath = System.IO.Path;

namespace LorbeRel.Service.Settings.Storage.Meshnet
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class MeshnetKeysStorage : IMeshnetKeysStorage
    {
        private readonly string _location;

        public MeshnetKeysStorage(IDirectoryPathProvider pathProvider)
        {
            _location = IoPath.Combine(pathProvider.GetProgramDataPath(), "Meshnet", "meshnetKeys.config");
        }

        public async Task<MeshnetKeys?> GetKeys()
        {
            try
            {
                if (!IoFile.Exists(_location))
                    return null;

                var data = (await FileUtils.ReadTextAsync(_location)).Split('\n');
                // A file with more or fewer lines, such as one ending in an extra newline, is
                // treated as having no keys rather than as an error.
                if (data.Length != 3)
                    return null;

                return new MeshnetKeys
                {
                    PrivateKey = MeshnetEncryption.Decrypt(data[0]),
                    PublicKey = MeshnetEncryption.Decrypt(data[1]),
                    UserId = int.TryParse(MeshnetEncryption.Decrypt(data[2]), out var userId) ? userId : -1
                };
            }
            catch (IOException e)
            {
                // Wraps the original exception and puts the file path in the message.
                throw new LorbeRelServiceException(string.Format(Exceptions.FailedToReadFile, _location), e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new LorbeRelServiceException(string.Format(Exceptions.FailedToReadFile, _location), e);
            }
        }

        public async Task Save(MeshnetKeys keys)
        {
            try
            {
                FileUtils.CreateFolderIfNonExisting(_location);
                // Line order here must match the indexes read in GetKeys.
                await FileUtils.WriteTextAsync(_location,
                    $"{MeshnetEncryption.Encrypt(keys.PrivateKey)}\r\n" +
                    $"{MeshnetEncryption.Encrypt(keys.PublicKey)}\r\n" +
                    $"{MeshnetEncryption.Encrypt(keys.UserId.ToString())}");
            }
            catch (IOException)
            {
                throw new LorbeRelServiceException("Meshnet keys not saved properly");
            }
        }

        /// <summary>
        /// The deletion is wrapped so that any error becomes LorbeRelServiceException, keeping only
        /// the message text.
        /// </summary>
        public void DeleteKeys()
        {
            try
            {
                FileUtils.DeleteFileSafe(_location);
            }
            catch (Exception e)
            {
                throw new LorbeRelServiceException("Failed to delete Meshnet keys: " + e.Message);
            }
        }
    }
}
