using System.IO;
using System.IO.Compression;

namespace CSharpAPI5.Utils
{
    public static class HelperZip
    {
        /// <summary>
        /// Writes a new zip archive at zipFile (replacing any file there) holding the given files,
        /// each read from directory + name and stored under its name.
        /// </summary>
        public static void Create(string zipFile, string directory, string[] files)
        {
            using (ZipArchive zip = new ZipArchive(File.Create(zipFile), ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    zip.CreateEntryFromFile(directory + file, file);
                }
            }
        }
    }
}
