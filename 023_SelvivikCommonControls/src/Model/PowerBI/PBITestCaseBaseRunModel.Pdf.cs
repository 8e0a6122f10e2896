using Selvivik.Common;
using Selvivik.Data;
using Selvivik.TestPlans.BIDataCompare;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel
    {
        /// <summary>
        /// Compares the text of the benchmark PDF with the text of this run's PDF. Both texts are
        /// normalised and compared without case; an empty result means they match.
        /// </summary>
        public string ComparePDFData(string resultTextOne, string resultTextTwo)
        {
            if (CheckForHtmlData(Model.BenchmarkData) || CheckForHtmlData(TargetData))
            {
                return GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
            }
            resultTextOne = PDFDateParser.ParsePDFDocumentData(resultTextOne);
            resultTextTwo = PDFDateParser.ParsePDFDocumentData(resultTextTwo);
            if (string.Compare(resultTextOne.ToLower().Trim(), resultTextTwo.ToLower().Trim()) == 0)
            {
                return string.Empty;
            }
            return GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
        }

        /// <summary>
        /// The older comparison on the raw bytes, with the PDF tools the configuration names.
        /// </summary>
        private string ComparePdfDataold(byte[] benchmarkData, byte[] target)
        {
            return DataCompareLib.Instance.ComparePdfDataOldTest(benchmarkData, target, Settings.PdfCompare.ToString());
        }
    }
}
