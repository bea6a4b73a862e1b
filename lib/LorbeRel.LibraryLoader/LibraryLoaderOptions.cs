/*
 * Settings for the library loader: working directory and a signature verification switch.
 */
namespace LorbeRel.LibraryLoader
{
    public class LibraryLoaderOptions
    {
        public string WorkingDirectory { get; set; }

        public bool VerifyFileSignatures { get; set; }
    }
}
