using System.IO;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>
    /// A side's data as a spreadsheet: the xlsx bytes the compare stores and the workbook the
    /// report step shows.
    /// </summary>
    public class SpreadSheetModel
    {
        public SpreadSheetModel(byte[] bytes)
        {
            this.bytes = bytes ?? new byte[0];
            Workbook = this.bytes.Length > 0 ? new XlsxFormatProvider().Import(new MemoryStream(this.bytes)) : new Workbook();
            if (Workbook.Worksheets.Count == 0)
                Workbook.Worksheets.Add();
        }

        public byte[] bytes { get; private set; }

        public Workbook Workbook { get; private set; }

        public Worksheet ActiveWorksheet => Workbook.ActiveWorksheet;

        /// <summary>Stores the workbook's current cells as the document's bytes.</summary>
        public void Save()
        {
            bytes = new XlsxFormatProvider().Export(Workbook);
        }
    }

    /// <summary>Where a side's data came from: a database query or a BI report.</summary>
    public enum QueryFileType
    {
        DB,
        BI
    }

    /// <summary>What a stage's chosen connection serves: a database or a BI server.</summary>
    public enum DBType
    {
        DB,
        BI
    }
}
