using System.IO;

namespace Torbebex.Falcon.RUNTIME.IO
{
    /// <summary>
    /// Helper class to manage system file operations
    /// </summary>
    public class HelperFile
    {
        /// <summary>
        /// Copies a file to another destination, creating intermediate directories if necessary
        /// </summary>
        /// <param name="orig">Original and full file path</param>
        /// <param name="dest">Copy file destination</param>
        /// <param name="overwrite">Whether or not to overwrite a file at the destination, if it does not exist, it is created.</param>
        /// <returns>false if the file could not be copied</returns>
        public static bool Copy(string orig, string dest,bool overwrite)
        {
            try
            {
                HelperDirectory.CreateDirectoryIfNotExist(Path.GetDirectoryName(dest));
                if (File.Exists(orig))
                {
                    File.Copy(orig, dest, overwrite);
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
    }
    /// <summary>
    /// Helper class to manage directories
    /// </summary>
    public class HelperDirectory
    {
        /// <summary>
        /// creates a specific directory
        /// </summary>
        /// <param name="dir">directory</param>
        public static void CreateDirectoryIfNotExist(string dir)
        {
            if (File.Exists(dir))
            {
                string filename = Path.GetFileName(dir);
                string fullPath = Path.GetFullPath(dir);
                string dirWithoutFilename = Path.GetFullPath(fullPath.Substring(0, fullPath.Length - filename.Length));

                if (!Directory.Exists(dirWithoutFilename))
                {
                    Directory.CreateDirectory(dirWithoutFilename);
                }
            }
            else if (dir != string.Empty && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

        }
    }
}
