// Stands in for ZlpFileInfo of the ZetaLongPaths package, which the registry does not serve.
// Only the members the program calls, over System.IO.
using System;
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpFileInfo
    {
        private readonly string _fullName;

        public ZlpFileInfo(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            _fullName = path;
        }

        /// <summary>
        /// The file name with its extension, without the folder.
        /// </summary>
        public string Name => Path.GetFileName(_fullName);

        /// <summary>
        /// Moves this file to the destination's path. With overwrite, a file already there is
        /// replaced; without it, the move fails when one exists. The destination folder must exist.
        /// </summary>
        public void MoveTo(ZlpFileInfo destinationFilePath, bool overwrite)
        {
            if (destinationFilePath == null)
                throw new ArgumentNullException(nameof(destinationFilePath));

            File.Move(_fullName, destinationFilePath._fullName, overwrite);
        }
    }
}
