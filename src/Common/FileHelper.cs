/*
 * Creates the missing folder of a file path before a write. A bare file name has no folder and is
 * left alone.
 */
using System.IO;

namespace Common
{
    public static class FileHelper
    {
        public static void CheckFileSavePath(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
