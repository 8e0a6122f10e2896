using System.IO;
using Selvivik.Common.Configuration;

namespace Selvivik.CommonControls.PowerBI
{
    /// <summary>
    /// The plan's working files: a file name in one of its folders (FolderType) beside the
    /// program; the folder is made when missing.
    /// </summary>
    public class FilePathResolver
    {
        private static readonly FilePathResolver instance = new FilePathResolver();

        public static FilePathResolver Instance
        {
            get { return instance; }
        }

        public string GetPath(string folder, string fileName)
        {
            string directory = Path.Combine(ConfigurationHelper.ExecutingDirectory, folder);
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, fileName);
        }
    }
}
