// Stand-in for Telerik Document Processing (spreadsheet format providers): the registry of providers
// and the provider interfaces the program uses.
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders
{
    public interface IWorkbookFormatProvider
    {
        void Export(Workbook workbook, Stream output);
    }

    public static class WorkbookFormatProvidersManager
    {
        /// <summary>
        /// The providers are only stored here, and nothing in this stub reads the list, whereas
        /// Telerik's manager picks one of its registered providers to import or export a workbook
        /// by file extension.
        /// </summary>
        private static readonly List<IWorkbookFormatProvider> Providers = new List<IWorkbookFormatProvider>();

        public static void RegisterFormatProvider(IWorkbookFormatProvider provider)
        {
            lock (Providers)
            {
                Providers.RemoveAll(p => p.GetType() == provider.GetType());
                Providers.Add(provider);
            }
        }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders
{
    public enum WorkbookFormat { Auto, Xlsx }

    /// <summary>A provider bound to one source, which it reads on Import.</summary>
    public interface ISpreadsheetProvider
    {
        Workbook Import();
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
    using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;

    /// <summary>Finds the provider that reads a spreadsheet file.</summary>
    public static class SpreadsheetDocument
    {
        public class SpreadsheetDocumentSource
        {
            private SpreadsheetDocumentSource(string path) { Path = path; }
            internal string Path { get; }
            public static SpreadsheetDocumentSource FromLocalFile(string path) => new SpreadsheetDocumentSource(path);
        }

        public static class SpreadsheetDocumentSourceResolver
        {
            /// <summary>With Auto the format is told by the file's content, not its name.</summary>
            public static ISpreadsheetProvider Resolve(SpreadsheetDocumentSource source, WorkbookFormat format)
            {
                if (format == WorkbookFormat.Auto)
                {
                    var head = new byte[2];
                    using (var stream = File.OpenRead(source.Path))
                        if (stream.Read(head, 0, 2) < 2 || head[0] != (byte)'P' || head[1] != (byte)'K')
                            throw new NotSupportedException("The file is not an xlsx workbook: " + source.Path);
                }
                return new FileProvider(source.Path);
            }
        }

        private sealed class FileProvider : ISpreadsheetProvider
        {
            private readonly string _path;
            public FileProvider(string path) { _path = path; }
            public Workbook Import()
            {
                using (var stream = File.OpenRead(_path)) return new XlsxFormatProvider().Import(stream);
            }
        }
    }
}
