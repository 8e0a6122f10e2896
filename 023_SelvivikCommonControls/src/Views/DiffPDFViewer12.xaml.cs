/*
 * Shows two PDF files side by side in two Telerik viewers, loading each from a file path given to
 * the constructor. The path, report and scale properties only store values on backing fields, and
 * the control sets itself as DataContext so its XAML can bind to them. The page buttons move only
 * the first viewer and log any error instead of letting it escape the handler.
 */
using System;
using System.IO;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DiffPDFViewer12.xaml
    /// </summary>
    public partial class DiffPDFViwer12 : UserControl
    {
        private string _src_path;
        private string _trg_path;
        private string _Report_A;
        private string _Report_B;
        /// <summary>
        /// Loads no document and leaves DataContext unset, so bindings to this control's properties
        /// resolve only if the host sets it.
        /// </summary>
        public DiffPDFViwer12()
        {
            this.InitializeComponent();
        }
        public string Src_Path
        {
            get
            {
                return _src_path;
            }
            set
            {
                _src_path = value;
            }
        }

        public string Trg_Path
        {
            get
            {
                return _trg_path;
            }
            set
            {
                _trg_path = value;
            }
        }

        public string Report_A
        {
            get
            {
                return _Report_A;
            }
            set
            {
                _Report_A = value;
            }
        }
        public string Report_B
        {
            get
            {
                return _Report_B;
            }
            set
            {
                _Report_B = value;
            }
        }
        public DiffPDFViwer12(string pdfpath1, string pdfpath2, string cmp_type)
        {
            this.InitializeComponent();
            // Drops any document already held by the first viewer so that only the new source
            // below is shown.
            if (pdfViewer1 != null && pdfViewer1.Document != null)
            {
                pdfViewer1.Document = null;
            }

            // Read-on-demand import parses pages as they are needed rather than all at load; it is
            // set before DocumentSource so the new sources use it.
            pdfViewer1.DefaultImportSettings = PdfImportSettings.ReadOnDemand;
            pdfViewer2.DefaultImportSettings = PdfImportSettings.ReadOnDemand;
            // GetFullPath resolves a relative path against the current working directory, so
            // "a.pdf" becomes that directory plus "a.pdf" and the Uri is absolute; a null or empty
            // path throws here.
            pdfViewer1.DocumentSource = new PdfDocumentSource(new Uri(Path.GetFullPath(pdfpath1), UriKind.RelativeOrAbsolute));
            pdfViewer2.DocumentSource = new PdfDocumentSource(new Uri(Path.GetFullPath(pdfpath2), UriKind.RelativeOrAbsolute));
            this.DataContext = this;
        }
        private int _scale_factor;
        public int Scale_Factor
        {
            get
            {
                return _scale_factor;
            }
            set
            {
                _scale_factor = value;
            }
        }
        /// <summary>
        /// Errors from the viewer are written to the log and swallowed, so a failed page move
        /// leaves the view unchanged.
        /// </summary>
        private void button1PageUp_Click(object sender, System.EventArgs e)
        {
            try
            {
                pdfViewer1.PageUp();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void button1PageDown_Click(object sender, System.EventArgs e)
        {
            try
            {
                pdfViewer1.PageDown();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private int _pagenum;
        public int pagenum
        {
            get
            {
                return _pagenum;
            }
            set
            {
                _pagenum = value;
            }
        }

        private void tbCurrentPage1_KeyDown(object sender, System.EventArgs e)
        {
        }
    }
}
