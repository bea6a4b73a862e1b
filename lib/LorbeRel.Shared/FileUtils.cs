/*
 * Thin static wrappers over System.IO for reading and writing text files, creating a file's parent
 * folder and deleting a file when it exists.
 */
using System.IO;
using System.Threading.Tasks;

namespace LorbeRel.Shared
{
    public static class FileUtils
    {
        public static Task<string> ReadTextAsync(string path)
        {
            return File.ReadAllTextAsync(path);
        }

        public static Task WriteTextAsync(string path, string content)
        {
            return File.WriteAllTextAsync(path, content);
        }

        public static void CreateFolderIfNonExisting(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            // A bare file name has no directory part, so nothing is created; an existing folder is
            // left as it is.
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public static void DeleteFileSafe(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
