using System.IO;
using Selvivik.Common.Logging;

namespace Selvivik.Controls.XmlSerializer
{
    /// <summary>
    /// The folders the program writes its files to.
    /// </summary>
    public enum PathType
    {
        Logs
    }

    /// <summary>
    /// Gives the full path of a file or folder name inside one of the program's folders.
    /// </summary>
    public static class PathSolver
    {
        public static string GetFolderPath(PathType type, string name)
        {
            // Logs is the only folder kind: the log folder set at start-up from the settings.
            return Path.Combine(Logger.LogPath, name);
        }
    }
}
