namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The PDF differences viewer the run histories open: the side-by-side viewer of
    /// DiffPDFViwer_zoom1, carrying the compared region (coordinates and viewport) of a data
    /// compare and whether the compared files are reports.
    /// </summary>
    public class DiffPDFViwer_zoom : DiffPDFViwer_zoom1
    {
        public DiffPDFViwer_zoom(string pdfpath1, string pdfpath2, string cmp_type)
            : base(pdfpath1, pdfpath2, cmp_type)
        {
        }

        public DiffPDFViwer_zoom(string pdfpath1, string pdfpath2, string cmp_type, bool isReport)
            : base(pdfpath1, pdfpath2, cmp_type)
        {
            IsReport = isReport;
        }

        public bool IsReport { get; private set; }

        /// <summary>Source coordinates the compare tool was given (its -coordinates switch).</summary>
        public string Src_coordinates { get; set; }

        /// <summary>Target coordinates the compare tool was given (its -viewport switch).</summary>
        public string Src_Viewport { get; set; }
    }
}
