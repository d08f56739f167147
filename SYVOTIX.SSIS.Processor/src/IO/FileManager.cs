using System;
using System.IO;

namespace SYVOTIX.SSIS.Processor.IO
{
    /// <summary>
    /// File and folder operations of the managers. Paths are built with backslashes, as on
    /// Windows.
    /// </summary>
    public static class FileManager
    {
        #region Methods
        public static void Delete(string file)
        {
            File.Delete(file);
        }

        /// <summary>
        /// Returns the folder of a file, e.g. "c:\Work\Etl.dtproj" gives "c:\Work".
        /// </summary>
        public static string GetFolder(string path)
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Returns the folder that holds the package file.
        /// </summary>
        public static string GetParentFolder(string path)
        {
            return GetFolder(path);
        }

        /// <summary>
        /// Creates the folder name in dir, if missing, and returns its path.
        /// </summary>
        public static string CreateFolder(string dir, string name)
        {
            string folder = string.Format("{0}\\{1}", dir, name);
            Directory.CreateDirectory(LocalPath(folder));
            return folder;
        }

        /// <summary>
        /// Writes the stream to the file, creating the folders missing on its path.
        /// </summary>
        public static void SaveFile(Stream stream, string path)
        {
            Directory.CreateDirectory(GetFolder(LocalPath(path)));
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                stream.CopyTo(file);
            }
        }

        // The system's own separator, so that a folder is created where files are looked for.
        private static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
        #endregion Methods
    }
}
