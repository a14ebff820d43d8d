using System.IO;

namespace BetBotPro.Helpers
{
    public static class CopyDir
    {
        /// <summary>
        /// Copies a folder with its files and subfolders, creating the target folders; existing
        /// files are overwritten.
        /// </summary>
        public static void Copy(string sourceDirectory, string targetDirectory)
        {
            Directory.CreateDirectory(targetDirectory);
            foreach (string file in Directory.GetFiles(sourceDirectory))
            {
                File.Copy(file, Path.Combine(targetDirectory, Path.GetFileName(file)), true);
            }
            foreach (string directory in Directory.GetDirectories(sourceDirectory))
            {
                Copy(directory, Path.Combine(targetDirectory, Path.GetFileName(directory)));
            }
        }
    }
}
