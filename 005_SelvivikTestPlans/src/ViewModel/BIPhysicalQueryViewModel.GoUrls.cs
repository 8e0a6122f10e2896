/*
 * Moves a plan's test cases to and from text files of GO links, and handles two editing dialogs.
 * The import asks for a file, checks the connections and turns each usable line into a test case
 * bound to a user of the plan's connection. It adds the cases on the UI thread, optionally
 * auto-benchmarks them, saves them and refreshes the list, with the busy indicator shown
 * throughout. The export writes PhyQuery_ModelCollection back as lines using the same keys the
 * import reads. The benchmark editor and the selector callback only change a test case or fill a
 * collection when their dialog closes with OK.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Lib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Imports test cases from a text file of GO links, one a line (blank lines and lines
        /// starting with "--" are skipped): the link's Path is the report, PortalPath and Page its
        /// dashboard page, the other keys its parameters. Lines without a Path are skipped.
        /// </summary>
        private async void ImportGoUrls(object obj)
        {
            var dialog = new OpenFileDialog { FileName = "Import", DefaultExt = ".txt", Filter = String.Format("Documents ({0})|*{0}", ".txt") };
            // ShowDialog returns null or false when the dialog is cancelled, so nothing happens
            // and the busy indicator is never shown.
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // A failed connection check returns early, and the finally block still clears the
                // busy indicator.
                if (!await CheckConnections())
                    return;
                Is_BusyModel.SetBusyIndicator(true, "Processing ...");
                var collection = new PhysicalQueryModelCollection();
                // The whole file is read at once. A read error is caught below and only logged.
                foreach (string line in File.ReadAllLines(dialog.FileName))
                {
                    if (string.IsNullOrWhiteSpace(line) || line.Trim().StartsWith("--"))
                        continue;
                    KeyValCollection keyVal = HttpWebUtility.ParseUrl(line.Trim(), true);
                    // Keys are matched exactly and case-sensitively. If a key repeats, its first
                    // value is used.
                    string reportPath = keyVal.Where(kv => kv.Key == "Path").Select(kv => kv.Value).FirstOrDefault();
                    if (string.IsNullOrEmpty(reportPath))
                    {
                        Logger4Net.Write(LogLevel.Error, "Import: no Path in line " + line);
                        continue;
                    }
                    // The name is the last path segment: "/shared/Sales/Revenue/" is trimmed to
                    // "/shared/Sales/Revenue" and gives "Revenue".
                    var model = new PhysicalQueryModel
                    {
                        ReportPath = reportPath,
                        Name = reportPath.TrimEnd('/').Split('/').Last(),
                        Dashboard = keyVal.Where(kv => kv.Key == "PortalPath").Select(kv => kv.Value).FirstOrDefault(),
                        Page = keyVal.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault(),
                        Parameters = keyVal.DashboardParameters,
                        UserCollection = TreeModelData.Instance.GetUserCollection(BIModel.Mapping)
                    };
                    // The case runs under the connection user whose Id equals the plan
                    // connection's Id, or under the plan's connection itself when no user has that
                    // Id.
                    model.BIModel = model.UserCollection.Where(u => u.Id == BIModel.Id).FirstOrDefault() ?? BIModel;
                    collection.Add(model);
                }
                // A file with no usable line adds and saves nothing.
                if (collection.Count == 0)
                    return;
                // The cases are added on the UI thread first. The auto-benchmark, when enabled,
                // and then the save run on worker threads, each awaited in turn, and the list is
                // refreshed last.
                ApplicationDispatcher.Instance.Dispatch(new Action(() => AddSelectedReports(collection)));
                if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                    await Task.Run(() => AutoBenchmarkReports(collection));
                await Task.Run(() => SaveReportsAsync(collection));
                ApplicationDispatcher.Instance.Dispatch(new Action(RefreshReportList));
            }
            catch (Exception ex)
            {
                // Errors are only logged. Cases already added to the view remain there.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This runs on every path once the try block is entered, including the early
                // returns above.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Writes the plan's test cases to a text file as GO links of the plan's server, one a
        /// line, in the form the import reads.
        /// </summary>
        private void ExportGoUrls(object obj)
        {
            // With no test cases, no save dialog is shown.
            if (PhyQuery_ModelCollection == null || PhyQuery_ModelCollection.Count == 0)
                return;
            var dialog = new SaveFileDialog { FileName = "Export", DefaultExt = ".txt", Filter = String.Format("Documents ({0})|*{0}", ".txt") };
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                var lines = new List<string>();
                foreach (PhysicalQueryModel model in PhyQuery_ModelCollection)
                {
                    // The query string of the user's Url is dropped. For example, base "base?x=1"
                    // and path "/shared/R" give "base?Go&Path=%2Fshared%2FR", because
                    // EscapeDataString encodes '/' as well.
                    string url = (model.BIModel ?? BIModel).Url.Split('?').FirstOrDefault() + "?Go&Path=" + Uri.EscapeDataString(model.ReportPath);
                    if (!string.IsNullOrEmpty(model.Dashboard))
                        url += "&PortalPath=" + Uri.EscapeDataString(model.Dashboard) + "&Page=" + Uri.EscapeDataString(model.Page ?? string.Empty);
                    if (!string.IsNullOrEmpty(model.Parameters))
                        url += "&" + model.Parameters;
                    lines.Add(url);
                }
                // An existing file at the chosen path is overwritten.
                File.WriteAllLines(dialog.FileName, lines);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens the logical query benchmark just built in an editable text box; with OK the
        /// edited text becomes the test case's benchmark.
        /// </summary>
        private void EditLogQueryBenchmark(PhysicalQueryModel model)
        {
            // A missing benchmark opens as empty text. The bytes are read as UTF-8 and written
            // back as UTF-8.
            string original = model.LogQuery_benchmarkData == null ? string.Empty : Encoding.UTF8.GetString(model.LogQuery_benchmarkData);
            var text = new TextBox { Text = original, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 480, Width = 640, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            RadWindow.Confirm(new DialogParameters
            {
                Content = text,
                Header = "Logical Query",
                Owner = Application.Current.MainWindow,
                Closed = (s, e) =>
                {
                    // Only OK with changed text stores the edit, so an unchanged benchmark keeps
                    // its original bytes.
                    if (e.DialogResult == true && text.Text != original)
                    {
                        model.LogQuery_benchmarkData = Encoding.UTF8.GetBytes(text.Text);
                        RefreshReportList();
                    }
                }
            });
        }

        /// <summary>
        /// Copies the test cases whose rows were left checked in the report selector into
        /// rP_Collection, in the order of modelCollection; a cancelled selector adds none.
        /// </summary>
        private void OnReportSelectorClosed(WindowClosedEventArgs e, ItemSelectorGridView selector, PhysicalQueryModelCollection modelCollection, PhysicalQueryModelCollection rP_Collection)
        {
            // A cancelled selector, or one without a view model, adds nothing.
            if (e.DialogResult != true || selector.ViewModel == null)
                return;
            // Picked rows are matched to test cases by their SourceModel reference.
            var picked = selector.ViewModel.DataRecordCollection.Where(r => r.Selected).Select(r => r.SourceModel).ToList();
            // The cases are added in modelCollection's order, not in the order they were checked.
            foreach (PhysicalQueryModel model in modelCollection.Where(m => picked.Contains(m)))
                rP_Collection.Add(model);
        }
    }
}
