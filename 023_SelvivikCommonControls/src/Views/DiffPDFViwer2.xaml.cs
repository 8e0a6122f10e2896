/*
 * Shows two PDF files side by side in two Telerik PDF viewers, with separate paging buttons for
 * each viewer and zoom controls that act on both at once. The three-argument constructor loads two
 * files straight away. The compare button runs an external command-line tool on Src_Path and
 * Trg_Path, then loads the PDFs that tool writes into a fresh folder in place of the originals.
 * Zoom buttons and the scale combo box write the same scale factor to both viewers and show the
 * first viewer's factor as a percentage in the combo box. Src_Path and Trg_Path must be set before
 * the compare button is clicked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DiffPDFViwer.xaml
    /// </summary>
    public partial class DiffPDFViwer2 : UserControl
    {
        
        /// <summary>
        /// Source and target file paths read by the compare handler; their file names are also used
        /// to pick the matching result PDFs.
        /// </summary>
        private string _src_path;
        private string _trg_path;
        private string _Report_A;
        private string _Report_B;
        private int _scale_factor;
        private int _pagenum;

        public DiffPDFViwer2()
        {
            InitializeComponent();
        }
        public string Src_Path
        {
            get { return _src_path; }
            set
            {
                _src_path = value;
            }
        }
        public string Trg_Path
        {
            get { return _trg_path; }
            set
            {
                _trg_path = value;
            }
        }
        public string Report_A
        {
            get { return _Report_A; }
            set
            {
                _Report_A = value;
            }
        }
        public string Report_B
        {
            get { return _Report_B; }
            set
            {
                _Report_B = value;
            }
        }

        /// <summary>
        /// Loads pdfpath1 into the left viewer and pdfpath2 into the right; Path.GetFullPath
        /// resolves relative paths against the process's current directory.
        /// </summary>
        public DiffPDFViwer2(string pdfpath1,string pdfpath2,string cmp_type)
        {
            InitializeComponent();

                // Any loaded Document is cleared before a new DocumentSource is assigned; the
                // compare handler uses the same order.
                if (pdfViewer1 != null && pdfViewer1.Document != null)
                {
                    pdfViewer1.Document = null;
                }

                if (pdfViewer2 != null && pdfViewer2.Document != null)
                {
                    pdfViewer2.Document = null;
                }
              
                  
                    this.pdfViewer1.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(pdfpath1), UriKind.RelativeOrAbsolute));
                    this.pdfViewer2.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(pdfpath2), UriKind.RelativeOrAbsolute));

                

            // Makes the control its own DataContext, so bindings in its XAML resolve against the
            // properties declared here.
            this.DataContext = this;

        }

        public int Scale_Factor
        {
            get { return _scale_factor; }
            set
            {
                _scale_factor = value;
            }
        }

        /// <summary>
        /// Pages the first viewer up; any exception is logged rather than passed on to the caller.
        /// </summary>
        private void button1PageUp_Click(object sender, EventArgs e)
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

        private void button1PageDown_Click(object sender, EventArgs e)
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

        public int pagenum
        {
            get { return _pagenum; }
            set
            {
                _pagenum = value;
            }
        }

        private void tbCurrentPage1_KeyDown(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Paging for the second viewer ignores exceptions without logging them, unlike the first
        /// viewer's handlers.
        /// </summary>
        private void button2PageUp_Click(object sender, EventArgs e)
        {
            try
            {
                pdfViewer2.PageUp();
            }
            catch
            {

            }
        }
        private void button2PageDown_Click(object sender, EventArgs e)
        {
            try
            {
                pdfViewer2.PageDown();
            }
            catch
            {

            }
        }

        private void tbCurrentPage2_KeyDown(object sender, EventArgs e)
        {
            
        }
        private void pdfViewer1_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
        }

        private void pdfViewer2_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
        }
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {

            // Each click adds 0.02 to each viewer's factor, so 1.0 becomes 1.02; a factor of
            // exactly 0 is set to 0.01 instead of being increased.
            if (this.pdfViewer1.ScaleFactor != 0)
            {
                this.pdfViewer1.ScaleFactor = this.pdfViewer1.ScaleFactor + .02;

            }
            else
            {
                this.pdfViewer1.ScaleFactor = 0.01;
            }

            if (this.pdfViewer2.ScaleFactor != 0)
            {
                this.pdfViewer2.ScaleFactor = this.pdfViewer2.ScaleFactor + .02;

            }
            else
            {
                this.pdfViewer2.ScaleFactor = 0.01;
            }

            // Only the first viewer's factor is shown, multiplied by 100 with a percent sign
            // appended.
            this.rcmb_box.Text = ((this.pdfViewer1.ScaleFactor) * 100).ToString() + "%";
        }

        /// <summary>
        /// Subtracts 0.02 per click from each viewer's factor; a factor of exactly 0 is set to
        /// 0.01, as in zoom in.
        /// </summary>
        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (this.pdfViewer1.ScaleFactor != 0)
            {
                this.pdfViewer1.ScaleFactor = this.pdfViewer1.ScaleFactor - .02;

            }
            else
            {
                this.pdfViewer1.ScaleFactor = 0.01;
            }

            if (this.pdfViewer2.ScaleFactor != 0)
            {
                this.pdfViewer2.ScaleFactor = this.pdfViewer2.ScaleFactor - .02;

            }
            else
            {
                this.pdfViewer2.ScaleFactor = 0.01;
            }
            this.rcmb_box.Text = ((this.pdfViewer1.ScaleFactor) * 100).ToString() + "%";
        }

        /// <summary>
        /// Uses the newly selected item's Content, or the item itself if it is not a
        /// RadComboBoxItem, and falls back to the typed text when nothing was added. The text has
        /// "%" removed, is parsed and divided by 100, so "150%" gives 1.5. Empty text gives 1.0,
        /// text that does not parse leaves both viewers unchanged, and 0 is stored as 0.01.
        /// </summary>
        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RadComboBox _scale_box = (RadComboBox)sender;
            string _txt = e.AddedItems.Count > 0 ? ((e.AddedItems[0] as RadComboBoxItem)?.Content ?? e.AddedItems[0]).ToString() : _scale_box.Text;

            double _val = 1;
            if (!string.IsNullOrEmpty(_txt))
            {
                double _parsed;
                if (!double.TryParse(_txt.Replace("%", ""), out _parsed))
                {
                    return;
                }
                _val = _parsed / 100;
            }
            // The viewer fields can still be null if this runs before InitializeComponent has
            // assigned them, so each one is checked.
            if (this.pdfViewer1 != null)
            {
                if (_val != 0)
                {
                    this.pdfViewer1.ScaleFactor = _val;

                }
                else
                {
                    this.pdfViewer1.ScaleFactor = 0.01;
                }
            }
            if (this.pdfViewer2 != null)
            {
                if (_val != 0)
                {
                    this.pdfViewer2.ScaleFactor = _val;

                }
                else
                {
                    this.pdfViewer2.ScaleFactor = 0.01;
                }
            }

            // Writes the value back as a percentage, so a typed "150" becomes "150%"; a parsed 0
            // shows "0%" even though the viewers were set to 0.01.
            _scale_box.Text = ((double)_val * 100).ToString() + "%";
        }

        /// <summary>
        /// Runs comparepdfcmd.exe from the "comparepdfcmd" folder under the executing directory.
        /// Each run gets its own GUID-named folder under AppDirectory\Report, so results from
        /// earlier runs are never picked up.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            string prog = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");

            string exe = Path.Combine(prog, "comparepdfcmd.exe");
            

            string robocopyPath = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Report");
            string tempDirectory = Path.Combine(robocopyPath, System.Guid.NewGuid().ToString());
            if (!Directory.Exists(tempDirectory))
            {
                Directory.CreateDirectory(tempDirectory);
            }

            string arguments = string.Empty;

            // Builds -c t -s "<tempDirectory>" followed by the quoted source and target paths.
            arguments = string.Format("{0} \"{1}\" \"{2}\"", "-c t -s \"" + tempDirectory + "\" ", Src_Path, Trg_Path);

            string output = string.Empty;
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo(exe, arguments);
                // If starting or running the tool throws, the exception is logged and execution
                // continues, so the output folder is still scanned.
                output = RunCommands.GetCommandOutputSimple(psi, true);
            }
            catch (Exception ex)
            {
                output = string.Empty;
                Logger4Net.WriteException(ex);
            }

            // Only .pdf files in the run's folder count; if there are none, both viewers keep
            // their current documents.
            var files = new DirectoryInfo(tempDirectory).GetFiles("*.pdf");
            string src_path, trg_path;
            if (files.Count() > 0)
            {
                // Takes the first result whose name contains the source's file name, extension
                // included, and does the same for the target on the next line.
                src_path = files.Where(r => r.Name.Contains(Path.GetFileName(Src_Path))).FirstOrDefault().FullName;
                trg_path = files.Where(r => r.Name.Contains(Path.GetFileName(Trg_Path))).FirstOrDefault().FullName;

                if (this.pdfViewer1 != null && this.pdfViewer1.Document != null)
                {
                    this.pdfViewer1.Document = null;
                }

                if (this.pdfViewer2 != null && this.pdfViewer2.Document != null)
                {
                    this.pdfViewer2.Document = null;
                }
               
                    this.pdfViewer1.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(src_path), UriKind.RelativeOrAbsolute));
                    this.pdfViewer2.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(trg_path), UriKind.RelativeOrAbsolute));

                
            }
        }

        /// <summary>
        /// Page-change handlers have empty bodies; the viewers' current pages are not synchronised
        /// here.
        /// </summary>
        private void pdfViewer2_CurrentPageChanged(object sender, CurrentPageChangedEventArgs e)
        {
        }

        private void pdfViewer1_CurrentPageChanged(object sender, CurrentPageChangedEventArgs e)
        {
        }
    }

}
