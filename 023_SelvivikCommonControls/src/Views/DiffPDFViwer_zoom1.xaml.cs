/*
 * Shows two PDFs side by side and lets the user zoom, page through them and re-run a comparison of
 * them with an external command-line tool. The constructor loads the source file into pdfViewer1
 * and pdfViewer3 and the target into pdfViewer2 and pdfViewer4. It also sets Use_ScrollViewer by
 * comparing the source page count with a configured threshold, and that flag then decides which
 * pair the zoom controls and the compare button act on. Navigation through tbCurrentPage drives
 * pdfViewer3 and pdfViewer4, and the pagenum property keeps the box text in step. Both compare
 * handlers write tool output into a fresh GUID-named folder under the Report directory and run the
 * tool off the UI thread, then either load the resulting PDFs into the viewers or open the first
 * one.
 */
using Microsoft.Win32;
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Selvivik.Data;
using System.Diagnostics;
using System.IO;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
namespace Selvivik.CommonControls.Views
{
    public partial class DiffPDFViwer_zoom1 : UserControl
    {
        /// <summary>
        /// Last page number set through pagenum; starts at 1, and the property setter mirrors it
        /// into tbCurrentPage.
        /// </summary>
        private int _pagenum = 1;
        /// <summary>
        /// Source PDF path, set by the parameterised constructor and passed to the compare tool as
        /// its first file.
        /// </summary>
        private string _src_path;
        /// <summary>
        /// Target PDF path, passed to the compare tool as its second file.
        /// </summary>
        private string _trg_path;
        private string _Report_A;
        private string _Report_B;
        private int _scale_factor;
        /// <summary>
        /// True when the source PDF has fewer pages than the configured
        /// DiffPdfScrollViewerPageCount; it selects pdfViewer1/2 instead of pdfViewer3/4 for
        /// zooming and for loading compare results.
        /// </summary>
        private bool _use_scrollViewer;
        /// <summary>
        /// Only builds the XAML tree; no documents are loaded, and Src_Path and Trg_Path stay null
        /// until those properties are assigned.
        /// </summary>
        public DiffPDFViwer_zoom1()
        {
            InitializeComponent();
        }
        public string Src_Path
        {
            get { return _src_path; }
            set { _src_path = value; }
        }

        public string Trg_Path
        {
            get { return _trg_path; }
            set { _trg_path = value; }
        }
        public string Report_A
        {
            get { return _Report_A; }
            set { _Report_A = value; }
        }
        public string Report_B
        {
            get { return _Report_B; }
            set { _Report_B = value; }
        }

        /// <summary>
        /// Loads pdfpath1 as the source and pdfpath2 as the target into both viewer pairs and picks
        /// the comparison mode from cmp_type. pdfpath1 must be a readable PDF, because iTextSharp
        /// reads its page count before any viewer is touched; a failure there, or a missing or
        /// non-numeric config value, throws out of the constructor.
        /// </summary>
        public DiffPDFViwer_zoom1(string pdfpath1, string pdfpath2, string cmp_type)
        {
            InitializeComponent();

            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(pdfpath1);
            int num1;

            num1 = reader.NumberOfPages;
            string Pagecount = ConfigSharedData.Instance.ConfigSettings["DiffPdfScrollViewerPageCount"].ToString();

            Int32 n1 = Convert.ToInt32(Pagecount);

            // Example: with a threshold of 50, a 12-page source sets Use_ScrollViewer, but a
            // 50-page source leaves it false because the test is strict.
            if (num1 < n1)
            {
                Use_ScrollViewer = true;
            }

            // Any document already loaded is cleared from each viewer before a new source is
            // assigned.
            if (pdfViewer1 != null && pdfViewer1.Document != null)
            {
                pdfViewer1.Document = null;
            }
            if (pdfViewer3 != null && pdfViewer3.Document != null)
            {
                pdfViewer3.Document = null;
            }
            if (pdfViewer2 != null && pdfViewer2.Document != null)
            {
                pdfViewer2.Document = null;
            }
            if (pdfViewer4 != null && pdfViewer4.Document != null)
            {
                pdfViewer4.Document = null;
            }


            // ReadAllAtOnce makes each viewer import the whole document when it loads.
            this.pdfViewer1.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;
            this.pdfViewer2.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;
            this.pdfViewer3.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;
            this.pdfViewer4.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;

            // GetFullPath turns a relative input into an absolute file path, so the Uri points at
            // the file on disk.
            this.pdfViewer1.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath1), UriKind.RelativeOrAbsolute));
            this.pdfViewer3.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath1), UriKind.RelativeOrAbsolute));
            this.pdfViewer2.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath2), UriKind.RelativeOrAbsolute));
            this.pdfViewer4.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath2), UriKind.RelativeOrAbsolute));

            // Initial zoom is 10% for the source viewers and 50% for the target viewers;
            // RadButton_Click restores these same values after it reloads.
            this.pdfViewer1.ScaleFactor = 0.1;
            this.pdfViewer3.ScaleFactor = 0.1;
            this.pdfViewer2.ScaleFactor = 0.5;
            this.pdfViewer4.ScaleFactor = 0.5;

            // Case-insensitive and trimmed, so " text " selects index 1 and any other value
            // selects index 0. The compare handlers later test rcmb_box2.Text for "TEXT" to choose
            // the -c t or -c a argument.
            if (cmp_type.ToUpper().Trim() == "TEXT")
            {
                rcmb_box2.SelectedIndex = 1;
            }
            else
            {
                rcmb_box2.SelectedIndex = 0;
            }

            // Makes the control its own binding source, so bindings on it resolve against these
            // properties.
            this.DataContext = this;

            // Kept for the compare handlers, which pass these paths to the tool and match output
            // file names against them.
            this.Src_Path = pdfpath1;
            this.Trg_Path = pdfpath2;
        }
        public int Scale_Factor
        {
            get { return _scale_factor; }
            set { _scale_factor = value; }
        }

        /// <summary>
        /// Moves both lower viewers one page back from the number in tbCurrentPage, clamped at 1.
        /// Example: the box shows 1, n - 1 = 0 is clamped to 1, and both viewers stay on page 1.
        /// Non-numeric text makes Convert.ToInt32 throw, and the outer catch leaves everything
        /// unchanged. Each GoToPage has its own catch, so a failure in pdfViewer3 does not stop
        /// pdfViewer4.
        /// </summary>
        private void button1PageUp_Click(object sender, EventArgs e)
        {
            try
            {
                int n = Convert.ToInt32(this.tbCurrentPage.Text);
                // Assigning pagenum writes the box at once, so when the clamp below applies it
                // writes the box a second time.
                pagenum = n - 1;

                try
                {

                    if (pagenum < 1)
                    {
                        pagenum = 1;
                    }
                }
                catch
                {
                }
                try
                {
                    this.pdfViewer3.GoToPage(pagenum);
                }
                catch
                {
                }
                try
                {
                    this.pdfViewer4.GoToPage(pagenum);
                }
                catch
                {
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Moves forward one page, clamped to pdfViewer3's page count, and pdfViewer4 gets the same
        /// number. Example: with 8 pages and the box at 8, 9 is clamped back to 8.
        /// </summary>
        private void button1PageDown_Click(object sender, EventArgs e)
        {
            try
            {
                int n = Convert.ToInt32(this.tbCurrentPage.Text);
                pagenum = n + 1;

                try
                {

                    // If reading the page count throws, the empty catch leaves pagenum unclamped
                    // and the navigation still goes ahead.
                    if (pagenum > pdfViewer3.Document.Pages.Count)
                    {
                        pagenum = pdfViewer3.Document.Pages.Count;
                    }
                }
                catch
                {
                }
                try
                {
                    this.pdfViewer3.GoToPage(pagenum);
                }
                catch
                {
                }
                try
                {
                    this.pdfViewer4.GoToPage(pagenum);
                }
                catch
                {
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// The setter always echoes the value into tbCurrentPage, so every handler that assigns
        /// pagenum also updates the box; there is no range check here.
        /// </summary>
        public int pagenum
        {
            get { return _pagenum; }
            set
            {
                _pagenum = value;
                tbCurrentPage.Text = _pagenum.ToString();
            }

        }

        /// <summary>
        /// Plain property with no change notification; the constructor sets it, and the zoom and
        /// compare handlers read it.
        /// </summary>
        public bool Use_ScrollViewer
        {
            get { return _use_scrollViewer; }
            set { _use_scrollViewer = value; }
        }

        /// <summary>
        /// Jumps both lower viewers to the typed page without clamping. An out-of-range number is
        /// still written back through pagenum, and each viewer's catch swallows any exception from
        /// its GoToPage.
        /// </summary>
        private void GoToPage_Click(object sender, EventArgs e)
        {
            try
            {
                int n = Convert.ToInt32(this.tbCurrentPage.Text);

                this.pagenum = n;
                try
                {

                    this.pdfViewer3.GoToPage(n);

                }
                catch
                {


                }
                try
                {
                    this.pdfViewer4.GoToPage(n);
                }
                catch
                {
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Same navigation as GoToPage_Click, run each time the handler fires with whatever text
        /// the box holds at that moment; text that does not parse is dropped by the outer catch.
        /// </summary>
        private void tbCurrentPage1_KeyDown(object sender, EventArgs e)
        {
            try
            {
                int n = Convert.ToInt32(this.tbCurrentPage.Text);

                this.pagenum = n;

                try
                {
                    this.pdfViewer3.GoToPage(n);

                }
                catch
                {


                }
                try
                {
                    this.pdfViewer4.GoToPage(n);
                }
                catch
                {
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Pages only pdfViewer2 through its own PageUp, independent of tbCurrentPage and pagenum.
        /// </summary>
        private void button2PageUp_Click(object sender, EventArgs e)
        {
            try
            {
                this.pdfViewer2.PageUp();
            }
            catch
            {
            }


        }
        /// <summary>
        /// Pages only pdfViewer2 forward, and tbCurrentPage is not updated.
        /// </summary>
        private void button2PageDown_Click(object sender, EventArgs e)
        {
            try
            {
                this.pdfViewer2.PageDown();
            }
            catch
            {
            }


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
        /// Raises zoom by 0.02 on each viewer of the pair picked by Use_ScrollViewer and shows the
        /// source viewer's new value in rcmb_box. A scale of exactly 0 is set to 0.01 instead of
        /// being incremented. Example: the source goes from 0.1 to about 0.12 and the target from
        /// 0.5 to about 0.52, so each viewer keeps its own level.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (this.Use_ScrollViewer)
                {
                    if (this.pdfViewer1.ScaleFactor != 0)
                    {

                        this.pdfViewer1.ScaleFactor += 0.02;

                    }
                    else
                    {
                        this.pdfViewer1.ScaleFactor = 0.01;
                    }
                    if (this.pdfViewer2.ScaleFactor != 0)
                    {

                        this.pdfViewer2.ScaleFactor += 0.02;

                    }
                    else
                    {
                        this.pdfViewer2.ScaleFactor = 0.01;
                    }
                    // The box reflects pdfViewer1 only; pdfViewer2 keeps its own, larger value.
                    rcmb_box.Text = (this.pdfViewer1.ScaleFactor * 100) + "%";
                }
                else
                {
                    if (this.pdfViewer3.ScaleFactor != 0)
                    {

                        this.pdfViewer3.ScaleFactor += 0.02;

                    }
                    else
                    {
                        this.pdfViewer3.ScaleFactor = 0.01;
                    }
                    if (this.pdfViewer4.ScaleFactor != 0)
                    {

                        this.pdfViewer4.ScaleFactor += 0.02;

                    }
                    else
                    {
                        this.pdfViewer4.ScaleFactor = 0.01;
                    }
                    rcmb_box.Text = (this.pdfViewer3.ScaleFactor * 100) + "%";
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }

        }

        /// <summary>
        /// Mirror of ZoomIn_Click that subtracts 0.02 from each viewer in the active pair; only an
        /// exact 0 is set to 0.01. Example: 0.1 becomes about 0.08 and the box shows roughly 8%.
        /// </summary>
        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                if (this.Use_ScrollViewer)
                {
                    if (this.pdfViewer1.ScaleFactor != 0)
                    {

                        this.pdfViewer1.ScaleFactor -= 0.02;

                    }
                    else
                    {
                        this.pdfViewer1.ScaleFactor = 0.01;
                    }

                    if (this.pdfViewer2.ScaleFactor != 0)
                    {

                        this.pdfViewer2.ScaleFactor -= 0.02;

                    }
                    else
                    {
                        this.pdfViewer2.ScaleFactor = 0.01;
                    }
                    rcmb_box.Text = (this.pdfViewer1.ScaleFactor * 100) + "%";
                }
                else
                {
                    if (this.pdfViewer3.ScaleFactor != 0)
                    {

                        this.pdfViewer3.ScaleFactor -= 0.02;

                    }
                    else
                    {
                        this.pdfViewer3.ScaleFactor = 0.01;
                    }

                    if (this.pdfViewer4.ScaleFactor != 0)
                    {

                        this.pdfViewer4.ScaleFactor -= 0.02;

                    }
                    else
                    {
                        this.pdfViewer4.ScaleFactor = 0.01;
                    }
                    rcmb_box.Text = (this.pdfViewer3.ScaleFactor * 100) + "%";
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Applies a zoom chosen in the combo box to both viewers of the active pair, giving source
        /// and target the same factor. The text comes from the added item's Content when that item
        /// is a RadComboBoxItem, otherwise from the item itself, and otherwise from the box text.
        /// Example: "150%" becomes 1.5 and empty text gives 1.0. Text that double.Parse rejects is
        /// logged and leaves the viewers unchanged.
        /// </summary>
        private void RadComboBox_SelectionChanged(
          object sender,
          SelectionChangedEventArgs e)
        {
            try
            {
                RadComboBox radComboBox = (RadComboBox)sender;
                string text = radComboBox.Text;

                text = e.AddedItems.Count > 0 ? ((e.AddedItems[0] as RadComboBoxItem)?.Content ?? e.AddedItems[0]).ToString() : text;
                double num = 1.0;
                if (!string.IsNullOrEmpty(text))
                {
                    num = double.Parse(text.Replace("%", "")) / 100.0;
                }
                if (this.Use_ScrollViewer)
                {
                    if (this.pdfViewer1 != null)
                    {
                        // A parsed 0 sets 0.01 on the viewer, while the box below is still written
                        // back as "0%".
                        if (num != 0)
                        {
                            this.pdfViewer1.ScaleFactor = num;

                        }
                        else
                        {
                            this.pdfViewer1.ScaleFactor = 0.01;
                        }
                    }
                    if (this.pdfViewer2 != null)
                    {
                        if (num != 0)
                        {
                            this.pdfViewer2.ScaleFactor = num;
                        }
                        else
                        {
                            this.pdfViewer2.ScaleFactor = 0.01;
                        }
                    }
                }
                else
                {
                    if (this.pdfViewer3 != null)
                    {
                        if (num != 0)
                        {
                            this.pdfViewer3.ScaleFactor = num;

                        }
                        else
                        {
                            this.pdfViewer3.ScaleFactor = 0.01;
                        }
                    }
                    if (this.pdfViewer4 != null)
                    {
                        if (num != 0)
                        {
                            this.pdfViewer4.ScaleFactor = num;
                        }
                        else
                        {
                            this.pdfViewer4.ScaleFactor = 0.01;
                        }
                    }
                }

                // Writes the parsed value back as text, so a typed "150" becomes "150%".
                radComboBox.Text = (num * 100) + "%";

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Re-runs the comparison and loads the tool's PDF output into the active viewer pair. Each
        /// click gets its own GUID-named folder under the Report directory, so separate runs do not
        /// share output.
        /// </summary>
        private async void RadButton_Click(object sender, RoutedEventArgs e)
        {
            string pathr = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
            string path = System.IO.Path.Combine(pathr, "comparepdfcmd.exe");
            string Report_RootPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");

            string reportpath = System.IO.Path.Combine(Report_RootPath, Guid.NewGuid().ToString());
            if (!Directory.Exists(reportpath))
            {
                Directory.CreateDirectory(reportpath);
            }
            string argument1 = string.Empty;
            try
            {
                if (rcmb_box2.Text.ToUpper().Trim() == "TEXT")
                {
                    // Produces e.g. -c t -s "<folder>"  "<src>" "<trg>", with mode t when
                    // rcmb_box2 reads TEXT and a otherwise; every path is quoted so that spaces
                    // survive.
                    argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c t -s " + "\"" + reportpath + "\" ", Src_Path, Trg_Path);
                }
                else
                {
                    argument1 =
                    string.Format("{0} \"{1}\" \"{2}\"", "-c a -s " + "\"" + reportpath + "\" ", Src_Path, Trg_Path);
                }

                // The tool runs on a pool thread so the UI stays responsive. Its exceptions are
                // logged inside the lambda, so the code below still runs and picks up whatever
                // PDFs were written. After the await, execution resumes on the UI thread, which
                // the viewer updates below need.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo(path, argument1);
                        RunCommands.GetCommandOutputSimple(startInfo, true);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                });

                var directoryInfo = new DirectoryInfo(reportpath);
                var files = directoryInfo.GetFiles("*.pdf");
                if (files.Count() > 0)
                {
                    // Each output is found by whether its name contains the input's file name. If
                    // nothing matches, FirstOrDefault returns null, .FullName throws, and the
                    // outer catch logs it with the viewers unchanged. If source and target share a
                    // file name, both lookups return the same file.
                    string pdfpath1 = files.Where(r => r.Name.Contains(System.IO.Path.GetFileName(Src_Path))).FirstOrDefault().FullName;
                    string pdfpath2 = files.Where(r => r.Name.Contains(System.IO.Path.GetFileName(Trg_Path))).FirstOrDefault().FullName;

                    // Only the pair picked by Use_ScrollViewer is reloaded; the other pair keeps
                    // the original inputs.
                    if (this.Use_ScrollViewer)
                    {

                        if (pdfViewer1 != null && pdfViewer1.Document != null)
                        {
                            pdfViewer1.Document = null;
                        }
                        if (pdfViewer2 != null && pdfViewer2.Document != null)
                        {
                            pdfViewer2.Document = null;
                        }

                        this.pdfViewer1.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;
                        this.pdfViewer2.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;
                        this.pdfViewer1.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath1), UriKind.RelativeOrAbsolute));
                        this.pdfViewer2.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath2), UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        if (pdfViewer3 != null && pdfViewer3.Document != null)
                        {
                            pdfViewer3.Document = null;
                        }
                        if (pdfViewer4 != null && pdfViewer4.Document != null)
                        {
                            pdfViewer4.Document = null;
                        }


                        this.pdfViewer3.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;
                        this.pdfViewer4.DefaultImportSettings = PdfImportSettings.ReadAllAtOnce;

                        this.pdfViewer3.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath1), UriKind.RelativeOrAbsolute));
                        this.pdfViewer4.DocumentSource = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(new Uri(System.IO.Path.GetFullPath(pdfpath2), UriKind.RelativeOrAbsolute));
                    }

                    // All four scales go back to the constructor's starting values, including the
                    // pair that was not reloaded.
                    this.pdfViewer1.ScaleFactor = 0.1;
                    this.pdfViewer2.ScaleFactor = 0.5;
                    this.pdfViewer3.ScaleFactor = 0.1;
                    this.pdfViewer4.ScaleFactor = 0.5;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs the same tool with -r instead of -s into a fresh folder, then opens the first PDF
        /// found with Process.Start and leaves the viewers untouched. Because of the Count check,
        /// FirstOrDefault cannot return null here; if the tool writes no PDF, the click has no
        /// visible effect.
        /// </summary>
        private async void Download_Click(object sender, RoutedEventArgs e)
        {

            string pathr = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
            string path = System.IO.Path.Combine(pathr, "comparepdfcmd.exe");
            string Report_RootPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");

            string reportpath = System.IO.Path.Combine(Report_RootPath, Guid.NewGuid().ToString());
            if (!Directory.Exists(reportpath))
            {
                Directory.CreateDirectory(reportpath);
            }
            try
            {
                string argument1 = string.Empty;

                // Same mode choice as RadButton_Click: TEXT in rcmb_box2 gives -c t, anything else
                // gives -c a.
                if (rcmb_box2.Text.ToUpper().Trim() == "TEXT")
                {
                    argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c t -r " + "\"" + reportpath + "\" ", Src_Path, Trg_Path);
                }
                else
                {
                    argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c a -r " + "\"" + reportpath + "\" ", Src_Path, Trg_Path);
                }
                await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo(path, argument1);
                        RunCommands.GetCommandOutputSimple(startInfo, true);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                });

                var directoryInfo = new DirectoryInfo(reportpath);
                var files = directoryInfo.GetFiles("*.pdf");
                if (files.Count() > 0)
                {
                    string pdfpath1 = files.FirstOrDefault().FullName;
                    if (!string.IsNullOrEmpty(pdfpath1))
                    {
                        Process.Start(pdfpath1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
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
