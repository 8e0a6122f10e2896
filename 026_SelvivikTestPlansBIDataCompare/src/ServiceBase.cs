using System.IO;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Writes the PDF documents of a report into the stream the viewer reads.
    /// </summary>
    public class ServiceBase
    {
        private static readonly ServiceBase instance = new ServiceBase();

        public static ServiceBase Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Writes the PDF document read from source, from its start, into target.
        /// </summary>
        public void WritePdfStream(Stream source, Stream target)
        {
            if (source.CanSeek)
            {
                source.Position = 0;
            }
            source.CopyTo(target);
            target.Flush();
        }
    }
}
