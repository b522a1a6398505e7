// Stands in for ZlpPathHelper of the ZetaLongPaths package, which the registry does not serve.
// Only the members the program calls, over System.IO.
using System.IO;

namespace ZetaLongPaths
{
    public static class ZlpPathHelper
    {
        /// <summary>
        /// The last segment of the path, extension included.
        /// </summary>
        public static string GetFileNameFromFilePath(string filePath)
        {
            return Path.GetFileName(filePath);
        }

        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }
    }
}
