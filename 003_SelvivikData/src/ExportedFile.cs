using System;
using System.IO;

namespace Selvivik.Data
{
    #region "  ExportedFile"

    /// <summary>
    /// Exported File Object returned after a Publish/Export operation.
    /// 
    /// Consists of: FileSuffix, FileStream
    /// 
    /// Use the exported files to write to disk or to use stream.
    /// 
    /// </summary>
    public class ExportedFile
    {
        /// <summary>
        /// FileStream to be written to disk/memory.
        /// </summary>
        public Stream FileStream;
        /// <summary>
        /// Suffix of the Exported File.
        /// </summary>
        public string FileSuffix;
    }

    #endregion
}
