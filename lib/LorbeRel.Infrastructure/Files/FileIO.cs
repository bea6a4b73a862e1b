/*
 * Answers IFileIO existence checks with File.Exists, which returns false for a null or
 * inaccessible path.
 */
using System.IO;
using LorbeRel.Core.Interfaces.Files;

namespace LorbeRel.Infrastructure.Files
{
    public class FileIO : IFileIO
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
