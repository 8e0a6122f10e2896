/*
 * A WPF control that shows two PDFs side by side in Telerik viewers so a source and a target
 * document can be compared. The three-argument constructor loads one file into each viewer. The
 * left viewer's page buttons and the page textbox bring the right viewer to the same page, while
 * the right viewer's own buttons move it alone. Zoom buttons and a combo box set one scale factor
 * on both viewers. The compare button runs an external command-line tool on Src_Path and Trg_Path,
 * so both must be set first, then reloads both viewers with the PDFs it writes.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using System.Windows;
using Telerik.Windows.Documents.Fixed.Model;
using System.IO;
using Selvivik.Common.Configuration;
using System.Diagnostics;
using Telerik.Windows.Controls;
using Selvivik.Data;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DiffPDFViwer.xaml
    /// </summary>
    public partial class DiffPDFViwer : UserControl
    {
        /// <summary>
        /// Src_Path and Trg_Path feed RadButton_Click, which passes them to the tool and uses their
        /// file names to find the matching output PDFs.
        /// </summary>
        private string _src_path, _trg_path,_Report_A,_Report_B;

        private int _scale_factor;
        /// <summary>
        /// Starts at page 1 and is written through pagenum, so the page textbox shows each change.
        /// </summary>
        private int _pagenum = 1;



        /// <summary>
        /// Builds the XAML tree only, with no document loaded and DataContext left unset, unlike
        /// the three-argument constructor.
        /// </summary>
        public DiffPDFViwer()
        {
            InitializeComponent();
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
        /// <summary>
        /// Loads pdfpath1 into the left viewer and pdfpath2 into the right. Path.GetFullPath
        /// resolves relative paths against the process's current directory, giving the Uri an
        /// absolute file path.
        /// </summary>
        public DiffPDFViwer(string pdfpath1, string pdfpath2 , string cmp_type)
        {
            InitializeComponent();

            // Drops any document the left viewer already holds before a new source is assigned.
            if (pdfViewer1 != null && pdfViewer1.Document != null)
            {
                pdfViewer1.Document = null;
            }
            // ReadOnDemand reads PDF content as pages are needed instead of parsing the whole file
            // at load.
            pdfViewer1.DefaultImportSettings = PdfImportSettings.ReadOnDemand;
            pdfViewer2.DefaultImportSettings = PdfImportSettings.ReadOnDemand;
            pdfViewer1.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(pdfpath1), UriKind.RelativeOrAbsolute));
            pdfViewer2.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(pdfpath2), UriKind.RelativeOrAbsolute));
            // Lets XAML bindings reach this control's properties.
            this.DataContext = this;
        }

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
        /// Moves the left viewer up one page, then copies its page number to the right viewer so
        /// both show the same page. Setting pagenum also updates the page textbox. Any exception,
        /// for example from a viewer with no document, is logged.
        /// </summary>
        private void button1PageUp_Click(object sender, EventArgs e)
        {
            try
            {
                this.pdfViewer1.PageUp();

                pagenum = this.pdfViewer1.CurrentPageNumber;
                this.pdfViewer2.GoToPage(this.pagenum);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same as the page-up handler, one page down: the left viewer leads and the right viewer
        /// follows its page number.
        /// </summary>
        private void button1PageDown_Click(object sender, EventArgs e)
        {
            try
            {
                this.pdfViewer1.PageDown();
                pagenum = this.pdfViewer1.CurrentPageNumber;
                this.pdfViewer2.GoToPage(this.pagenum);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The setter only writes the number into tbCurrentPage. It moves neither viewer, so
        /// callers send the viewers to the page themselves.
        /// </summary>
        public int pagenum
        {
            get
            {
                return _pagenum;
            }
            set
            {
                _pagenum = value;
                this.tbCurrentPage.Text = _pagenum.ToString();
            }
        }
        /// <summary>
        /// Parses the textbox and sends both viewers to that page. Each GoToPage has its own catch,
        /// so if one viewer throws the other is still tried. Text that is not a number makes
        /// Convert.ToInt32 throw, and the outer catch leaves everything as it was.
        /// </summary>
        private void tbCurrentPage1_KeyDown(object sender, EventArgs e )
        {
            try
            {
                int num = Convert.ToInt32(this.tbCurrentPage.Text);
                pagenum = num;
                try
                {
                    this.pdfViewer1.GoToPage(num);
                }
                catch { }
                try
                {
                    this.pdfViewer2.GoToPage(num);

                }
                catch { }
            }
            catch { }
          }

        /// <summary>
        /// Moves only the right viewer. The shared page number and the left viewer do not change,
        /// and errors are swallowed.
        /// </summary>
        private void button2PageUp_Click(object sender, EventArgs e)
        {
            try
            {
                this.pdfViewer2.PageUp();
            }
            catch { }
        }

        private void button2PageDown_Click(object sender, EventArgs e)
        {
            try
            {
                this.pdfViewer2.PageDown();
            }
            catch { }
        }

        private void tbCurrentPage2_KeyDown(object sender, EventArgs e)
        {

        }



        private void pdfViewer1_DocumentChanged(object sender, Telerik.Windows.Documents.Fixed.DocumentChangedEventArgs e)
        {

        }

        private void pdfViewer2_DocumentChanged(object sender, Telerik.Windows.Documents.Fixed.DocumentChangedEventArgs e)
        {

        }

        /// <summary>
        /// Adds 0.02 to each viewer's scale factor, so 1.0 becomes 1.02 and the box shows about
        /// "102%". A factor of exactly 0 is set to 0.01 instead of being increased.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (this.pdfViewer1.ScaleFactor != 0)
            {

                this.pdfViewer1.ScaleFactor = this.pdfViewer1.ScaleFactor + 0.02;
            }
            else
            {
                this.pdfViewer1.ScaleFactor = 0.01;
            }

            if (this.pdfViewer2.ScaleFactor != 0)
            {

                this.pdfViewer2.ScaleFactor = this.pdfViewer2.ScaleFactor + 0.02;
            }
            else
            {
                this.pdfViewer2.ScaleFactor = 0.01;
            }
            this.rcmb_box.Text = (this.pdfViewer1.ScaleFactor * 100) + "%";

        }
        /// <summary>
        /// Subtracts 0.02 from each viewer, so 1.0 becomes 0.98. As in ZoomIn_Click, a factor of
        /// exactly 0 is set to 0.01.
        /// </summary>
        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (this.pdfViewer1.ScaleFactor != 0)
            {

                this.pdfViewer1.ScaleFactor = this.pdfViewer1.ScaleFactor - 0.02;
            }
            else
            {
                this.pdfViewer1.ScaleFactor = 0.01;
            }

            if (this.pdfViewer2.ScaleFactor != 0)
            {

                this.pdfViewer2.ScaleFactor = this.pdfViewer2.ScaleFactor - 0.02;
            }
            else
            {
                this.pdfViewer2.ScaleFactor = 0.01;

            }
            this.rcmb_box.Text = (this.pdfViewer1.ScaleFactor * 100) + "%";
        }

        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (RadComboBox)sender;
            // Takes the newly selected item, using its Content when it is a RadComboBoxItem. If
            // nothing was added, it falls back to the typed combo text.
            var value = e.AddedItems.Count > 0 ? ((e.AddedItems[0] as RadComboBoxItem)?.Content ?? e.AddedItems[0]).ToString() : comboBox.Text;
            double text = 1;
            // Strips "%" and divides by 100, so "150%" gives 1.5. An empty value keeps the default
            // of 1 (100%). Unparsable text returns early and leaves the zoom unchanged.
            if (!string.IsNullOrEmpty(value))
            {
                double parsed;
                if (!double.TryParse(value.Replace("%", ""), out parsed))
                {
                    return;
                }
                text = parsed / 100;
            }
            if (this.pdfViewer1 != null)
            { 
                    // A parsed 0 is applied as 0.01 rather than zero.
                    if (text != 0)
                    {
                        this.pdfViewer1.ScaleFactor = text;
                    }
                    else
                    {
                        this.pdfViewer1.ScaleFactor = 0.01;
                    }
             }

            if (this.pdfViewer2 != null)
            {
                
                    if (text != 0)
                    {
                        this.pdfViewer2.ScaleFactor = text;
                    }
                    else
                    {
                        this.pdfViewer2.ScaleFactor = 0.01;
                    }
                }
            // Writes the value back as a percentage, so "150" typed without a sign is shown as
            // "150%".
            comboBox.Text = (text * 100) + "%";
        }

        /// <summary>
        /// Runs comparepdfcmd.exe from a comparepdfcmd folder next to the executable. Its output
        /// goes into a new GUID-named folder under the app's Report directory, so each run scans a
        /// folder holding only that run's files.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            var temp_path = (Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd"));
            var filename = (Path.Combine(temp_path, "comparepdfcmd.exe"));
            var path = Path.Combine(ConfigurationHelper.AppDirectory, "Report");

            var temp_dir = Path.Combine(path, Guid.NewGuid().ToString());
            if(!Directory.Exists(temp_dir))
                Directory.CreateDirectory(temp_dir);

            string action = string.Empty;
            // Produces: -c t -s "<temp_dir>" "<Src_Path>" "<Trg_Path>". Each path is wrapped in
            // quotes so paths containing spaces stay single arguments.
            action = string.Format("{0} \"{1}\" \"{2}\"", "-c t -s \"" + temp_dir + "\" ", Src_Path, Trg_Path);
            string result = string.Empty;

            try
            {
                ProcessStartInfo processInfo = new ProcessStartInfo(filename, action);
                // A failure to start or run the tool is logged, and the output folder is still
                // scanned afterwards.
                RunCommands.GetCommandOutputSimple(processInfo, true);
            }
            catch (Exception ex)
            {
                result = string.Empty;
                Logger4Net.WriteException(ex);
            }

            // If the tool wrote no PDFs, both viewers keep their current documents.
            var files = new DirectoryInfo(temp_dir).GetFiles("*.pdf");
            if (files.Count() > 0)
            {
                // The left viewer gets the first output PDF whose name contains the source file
                // name, and the right viewer the first one containing the target file name.
                var path1 = files.Where(r => r.Name.Contains(Path.GetFileName(Src_Path))).FirstOrDefault().FullName;
                var path2 = files.Where(r => r.Name.Contains(Path.GetFileName(Trg_Path))).FirstOrDefault().FullName;
                // Each viewer's old document is cleared before its new source is assigned, as in
                // the constructor.
                if (pdfViewer1 != null && pdfViewer1.Document != null)
                {
                    pdfViewer1.Document = null;
                }
                pdfViewer1.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(path1), UriKind.RelativeOrAbsolute));
                if (pdfViewer2 != null && pdfViewer2.Document != null)
                {
                    pdfViewer2.Document = null;
                }
                pdfViewer2.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(Path.GetFullPath(path2), UriKind.RelativeOrAbsolute));

            }
        }

        private void pdfViewer2_CurrentPageChanged(object sender, Telerik.Windows.Documents.Fixed.CurrentPageChangedEventArgs e)
        {

        }

        private void pdfViewer1_CurrentPageChanged(object sender, Telerik.Windows.Documents.Fixed.CurrentPageChangedEventArgs e)
        {

           
        }
    }
}
