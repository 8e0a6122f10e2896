/*
 * Handles a request to download comparison results for a run of the test plan open in the selected
 * tab, and builds the files for it. The event handler finds the run in the shared history by its
 * id and copies the chosen format onto it. It then calls GetReportDifferences and passes each
 * returned path to the shared download call. In PDF mode, the benchmark and run bytes are written
 * as PDFs and an external comparepdfcmd.exe writes a marked-up PDF into a working folder; all
 * three files are then moved into the Temp folder under unique names. In DATA mode, the XML result
 * strings stored on the run are turned into Differences and Matching_Rows tables, and these are
 * written with the source and target data as CSV files. Tool options, row limits and paths come
 * from ConfigSharedData settings.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Data;

using Selvivik.Common.Events;
using Selvivik.CommonControls.Views;
using Selvivik.Data.Helper;
using Selvivik.CommonControls.Model.Report;
using System.Windows.Controls;
using System.Text;
using System.Web.Services.Protocols;
using System.Data.SqlTypes;
using System.IO.Compression;
using System.Data.SQLite;
using Telerik.Windows.Controls.ChartView;
using Selvivik.Common;
using System.Xml;
using System.Xml.Schema;
using System.Security.Policy;
using DiffPlex.Wpf.Controls;
using System.Diagnostics.Eventing;
using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;
using System.Collections.Concurrent;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Creates one DelegateCommand bound to BenchmarkAction on the first get and returns that
        /// cached instance on every later get.
        /// </summary>
        public DelegateCommand BenchmarkReportsCommand
        {
            get
            {
                if (_benchmarkReportsCommand == null)
                {
                    _benchmarkReportsCommand = new DelegateCommand(BenchmarkAction);
                }
                return _benchmarkReportsCommand;
            }
        }

        /// <summary>
        /// Acts only when the event's plan has the same Id as this view model's TestPlan and the
        /// selected tab shows a plan with the same Name, so other open plans ignore the event;
        /// anything thrown inside is logged by the outer catch.
        /// </summary>
        private async void EventsHandler_OnDownloadDifferences(object sender, CommonEventArgs e)
        {
            try
            {
                // A Plan that is not a TestPlan makes this cast throw InvalidCastException, which
                // the outer catch logs, so no download happens.
                TestPlan tpr = (TestPlan)(e.Plan);
                if (tpr.Id == TestPlan.Id)
                {
                    // The first tab with IsSelected set decides; if no tab is selected this is
                    // null and the handler does nothing.
                    var run_report = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                    if (run_report != null && run_report.TestPlan.Name == TestPlan.Name)
                    {
                        int Id = e.Id;
                        // The Tag text is used as the compare type that GetReportDifferences
                        // passes to the comparison tool as its -c argument, and work is done only
                        // when IsDownload is true.
                        if (e.Tag != null && e.IsDownload == true)
                        {

                            // The run is looked up in the shared instance's History_collection by
                            // TcRunId; if none matches, runModel is null, the next line throws,
                            // and the outer catch logs it.
                            ReportRunModel runModel = BIReportViewModel.Instance.History_collection.Where(r => r.TcRunId == Id).FirstOrDefault();
                            string report_file_type = e.Tag.ToString();
                            if (!string.IsNullOrEmpty(report_file_type))
                            {
                                // GetReportDifferences branches on runModel.Model.SelectedFormat,
                                // not on the view model's own property, so the current choice has
                                // to be copied onto the run first.
                                runModel.Model.SelectedFormat = SelectedFormat;
                                PDFFile pdfFile= GetReportDifferences(report_file_type, runModel);
                                string pdfFilePath = string.Empty, pdfFilePath1 = string.Empty;

                                // The format check ignores case, so "pdf" and "PDF" both produce
                                // the two extra PDFs from the run_data and bm_data of the returned
                                // PDFFile.
                                if (SelectedFormat.ToUpper().Equals("PDF"))
                                {
                                    pdfFilePath = CreatePdfFile(pdfFile.run_data);
                                    pdfFilePath1 = CreatePdfFile(pdfFile.bm_data);
                                }
                                // Each path that GetReportDifferences collected is handed to
                                // CallDownloadFile in list order, and a failure on one path does
                                // not stop the others.
                                foreach (var pH in pdfFile.TestCaseRunDiffpath)
                                {
                                    try
                                    {
                                        ConfigSharedData.Instance.CallDownloadFile(pH);
                                    }
                                    catch
                                    {

                                    }

                                }

                                // pdfFilePath is set only in the PDF branch above, so in DATA mode
                                // neither the extra downloads nor the two messages happen; the
                                // benchmark message is shown before the run message.
                                if (!string.IsNullOrEmpty(pdfFilePath))
                                {
                                    try
                                    {
                                        ConfigSharedData.Instance.CallDownloadFile(pdfFilePath);
                                        ConfigSharedData.Instance.CallDownloadFile(pdfFilePath1);
                                        MessageBox.Show("Benchmark Report is saved in the location " + pdfFilePath1, "Download Source Report", MessageBoxButton.OK, MessageBoxImage.Information);
                                        MessageBox.Show("Test Run Report is saved in the location " + pdfFilePath, "Download Test Case Run Report", MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception generalException)
                                    {

                                    }
                                 
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception generalException)
            {
                Logger4Net.WriteException(generalException);
            }
        }

            /// <summary>
            /// Fills in the test case and run ids on a new PDFFile, then adds paths of generated
            /// files to its TestCaseRunDiffpath depending on the run's format. A format other than
            /// PDF or DATA adds no files. Errors are logged rather than thrown, so the caller
            /// always gets the object back, holding whatever paths were added before the failure.
            /// </summary>
            private PDFFile GetReportDifferences(string comparetype, ReportRunModel runModel)
            {
                PDFFile pdfFile = new PDFFile();
                // The run is tied to this view model's TestPlan before any report data is read
                // from it.
                runModel.Test_Plan = TestPlan;
                pdfFile.TestCaseId = runModel.Model.TestCaseId.ToString();
                pdfFile.TestCaseRunId = runModel.TcRunId.ToString();
                try
                {
                    // Temp under the application directory is the final home of every output file,
                    // and the comparison tool is expected in a comparepdfcmd folder next to the
                    // executing assembly.
                    string currentDirectory = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Temp");
                    string ComparePdfCmdDir = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                    string SampleExeOutputPath = System.IO.Path.Combine(ComparePdfCmdDir, "comparepdfcmd.exe");

                    string allowed = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                    string text = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                    bool usepdfdiff = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out usepdfdiff);
                    string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                    double gacity = Convert.ToDouble(opacity);
                    string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                    double _dpi = Convert.ToDouble(dpi);

                    string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                    if (runModel.Model.SelectedFormat.ToUpper().Equals("PDF"))
                    {
                        // The file name is built from the model name and test case id; the
                        // benchmark data and target data passed here are read back below as
                        // bm_data and run_data, the two inputs of the comparison.
                        PDFFile pdfFile1 = new PDFFile($"{runModel.Model.Name}_{runModel.Model.TestCaseId}", runModel.Model.BenchmarkData,runModel.TargetData );

                        string CompareType = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                        string Pdftext = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();


                        try
                        {
                            // The benchmark PDF is written first and passed to the tool as the
                            // first file path, and the run PDF is passed second.
                            var sourcepdfPath = CreatePdfFile(pdfFile1.bm_data);
                            var targetpdfPath = CreatePdfFile(pdfFile1.run_data);
                            // The working folder is unique per model name and test case, e.g. name
                            // X and test case 12 give Temp\<cleaned X>_12, and the tool is told to
                            // write its result there.
                            string outputPath = Path.Combine(currentDirectory, $"{DataCompareLib.Instance.RemoveSpecialCharactersInColumnName(runModel.Model.Name)}_{runModel.Model.TestCaseId}");
                            if (!Directory.Exists(outputPath))
                            {
                                Directory.CreateDirectory(outputPath);
                            }
                            var viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                            // Example with compare type T, opacity 0.5, DPI 150, viewport V and
                            // color C: -c T  -opacity  0.5 -dpi 150 -viewport V -color C -w
                            // "<folder>"  "<source>" "<target>"; the doubles are formatted with
                            // the current culture.
                            var comm = $@"{"-c "}{comparetype}{"  -opacity  "}{gacity}{" -dpi "}{_dpi}{" -viewport "}{viewport}{" -color "}{color}{" -w "}{'"'}{outputPath}{'"'} {' '}{'"'}{sourcepdfPath}{'"'} {'"'}{targetpdfPath}{'"'}";
                            string debugoutput = string.Empty;
                            try
                            {
                                ProcessStartInfo start = new ProcessStartInfo(SampleExeOutputPath, comm);
                                // If the process cannot be started, the error is logged and
                                // debugoutput stays empty, but the code still goes on to look for
                                // a result PDF.
                                debugoutput = RunCommands.GetCommandOutputSimple(start, true);

                            }
                            catch (Exception ex)
                            {
                                debugoutput = string.Empty;
                                Logger4Net.WriteException(ex);
                            }

                            Logger4Net.Write(LogLevel.Info, debugoutput);

                            // The first PDF found in the working folder is taken as the
                            // differences file; if the tool wrote none, no files are moved and no
                            // paths are added for this run.
                            var directory = new DirectoryInfo(outputPath).GetFiles("*.pdf");
                            if (directory.Count() > 0)
                            {
                                var temp_diff_path = directory.FirstOrDefault();
                                var fName = DataCompareLib.Instance.RemoveSpecialCharactersInColumnName(runModel.Model.Name) + "_" + runModel.Model.TestCaseId;
                                var Diff_Name = $"{fName}_Differences.pdf";
                                // Picks a free name in Temp: if X_12_Differences.pdf and
                                // X_12_Differences1.pdf exist, the loop tries 1, then 2, and stops
                                // at X_12_Differences2.pdf.
                                int count = 1;
                                while (File.Exists(Path.Combine(currentDirectory, Diff_Name)))
                                {
                                    Diff_Name = $"{fName}_Differences{count}.pdf";
                                    count++;
                                }
                                temp_diff_path.MoveTo(Path.Combine(currentDirectory, Diff_Name));

                                FileInfo sourcefilePdf = new FileInfo(sourcepdfPath);
                                FileInfo targetfilePdf = new FileInfo(targetpdfPath);

                                string SourcefinalFilename = fName + "_source.pdf";
                                string TargetfinalFilename = fName + "_target.pdf";

                                // Source and target get the same numbering scheme with separate
                                // counters, so their suffixes need not match each other or the
                                // differences file.
                                int Sourcecount = 1;
                                while (File.Exists(Path.Combine(currentDirectory, SourcefinalFilename)))
                                {
                                    SourcefinalFilename = fName + "_source" + Sourcecount + ".pdf";
                                    Sourcecount++;
                                }
                                int Targetcount = 1;
                                while (File.Exists(Path.Combine(currentDirectory, TargetfinalFilename)))
                                {
                                    TargetfinalFilename = fName + "_target" + Targetcount + ".pdf";
                                    Targetcount++;
                                }


                                // Moving renames the temporary PDFs written by CreatePdfFile into
                                // Temp; if a move throws, the inner catch logs it and the paths
                                // below are not added.
                                sourcefilePdf.MoveTo(Path.Combine(currentDirectory, SourcefinalFilename));
                                targetfilePdf.MoveTo(Path.Combine(currentDirectory, TargetfinalFilename));

                                // Paths are added as source, target and then differences, and the
                                // event handler downloads them in that order.
                                pdfFile.TestCaseRunDiffpath.Add(Path.Combine(currentDirectory, SourcefinalFilename));
                                pdfFile.TestCaseRunDiffpath.Add(Path.Combine(currentDirectory, TargetfinalFilename));
                                pdfFile.TestCaseRunDiffpath.Add(Path.Combine(currentDirectory, Diff_Name));
                            }
                        }
                        catch (Exception exx)
                        {
                            Logger4Net.WriteException(exx);
                        }

                    }
                    else if (runModel.Model.SelectedFormat.ToUpper().Equals("DATA"))
                    {
                        // When a non-IBM run has all six result counters at zero,
                        // CompareReportData is called before the stored result strings are read;
                        // IBM runs and runs with any nonzero count use what is already stored.
                        if (runModel.Model.ModelType != BIModelType.IBM && ((runModel.KEY_DATA_DIFF_Count + runModel.MATCHED_VAL_Count + runModel.ONLY_IN_SRC_Count + runModel.ONLY_IN_TGT_Count + runModel.DUPLICATE_SOURCE_CNT + runModel.DUPLICATE_TARGET_CNT) == 0))
                        {
                            runModel.CompareReportData();
                        }
                        DataSet ds = new DataSet();
                        int MaxRowsCount = 0;
                        // A missing or non-numeric MaxRowsCount setting leaves the limit at 0
                        // before it is passed to both reads.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRowsCount);
                        // Benchmark bytes become the Source_Data table and target bytes become
                        // Target_Data, and these table names later become the CSV file name
                        // suffixes.
                        var _Source = ByteDataHelper.ReadToDataTable(runModel.Model.BenchmarkData, MaxRowsCount, true, false, ".csv");
                        var _Target = ByteDataHelper.ReadToDataTable(runModel.TargetData, MaxRowsCount, true, false, ".csv");

                        _Source.TableName = "Source_Data";
                        _Target.TableName = "Target_Data";


                        // Each stored result is XML read through DataSet.ReadXml, and its first
                        // table is renamed and copied into ds. The copy is needed because a
                        // DataTable that already belongs to one DataSet cannot be added to
                        // another. Malformed XML throws and ends the DATA branch through the outer
                        // catch.
                        if (!String.IsNullOrEmpty(runModel.ONLY_IN_SRC_Data))
                        {
                            DataSet ddss = new DataSet();
                            if (!string.IsNullOrEmpty(runModel.ONLY_IN_SRC_Data))
                            {
                                var str_new = new StringReader(runModel.ONLY_IN_SRC_Data);
                                ddss.ReadXml(str_new);
                                if (ddss.Tables != null && ddss.Tables.Count > 0)
                                {
                                    ddss.Tables[0].TableName = "OnlyA";
                                    var release_graph_dt = new DataTable("OnlyA");
                                    release_graph_dt = ddss.Tables[0].Copy();
                                    ds.Tables.Add(release_graph_dt);
                                }

                            }
                        }
                        // Rows found only in the target are stored under the name OnlyB, beside
                        // OnlyA for rows found only in the source.
                        if (!String.IsNullOrEmpty(runModel.ONLY_IN_TGT_Data))
                        {
                            DataSet ddss1 = new DataSet();
                            if (!string.IsNullOrEmpty(runModel.ONLY_IN_TGT_Data))
                            {
                                var str_new1 = new StringReader(runModel.ONLY_IN_TGT_Data);
                                ddss1.ReadXml(str_new1);
                                if (ddss1.Tables != null && ddss1.Tables.Count > 0)
                                {
                                    ddss1.Tables[0].TableName = "OnlyB";
                                    var graph_info_dt = new DataTable("OnlyB");
                                    graph_info_dt = ddss1.Tables[0].Copy();
                                    ds.Tables.Add(graph_info_dt);
                                }
                            }
                        }
                        // Key rows whose values differ are stored as Differences, and their
                        // columns are preferred as the schema of the combined output.
                        if (!String.IsNullOrEmpty(runModel.KEY_DATA_DIFF_Data))
                        {
                            DataSet ddss2 = new DataSet();
                            if (!string.IsNullOrEmpty(runModel.KEY_DATA_DIFF_Data))
                            {
                                var str_new2 = new StringReader(runModel.KEY_DATA_DIFF_Data);
                                ddss2.ReadXml(str_new2);
                                if (ddss2.Tables != null && ddss2.Tables.Count > 0)
                                {
                                    ddss2.Tables[0].TableName = "Differences";
                                    var graph_info_dt = new DataTable("Differences");
                                    graph_info_dt = ddss2.Tables[0].Copy();
                                    ds.Tables.Add(graph_info_dt);
                                }
                            }
                        }

                        // Matched rows are kept under Matching_Rows and are written to their own
                        // output table rather than the Differences one.
                        if (!String.IsNullOrEmpty(runModel.MATCHED_VAL_Data))
                        {
                            DataSet ddss3 = new DataSet();
                            if (!string.IsNullOrEmpty(runModel.MATCHED_VAL_Data))
                            {
                                var str_new3 = new StringReader(runModel.MATCHED_VAL_Data);
                                ddss3.ReadXml(str_new3);
                                if (ddss3.Tables != null && ddss3.Tables.Count > 0)
                                {
                                    ddss3.Tables[0].TableName = "Matching_Rows";
                                    var release_graph_dt = new DataTable("Matching_Rows");
                                    release_graph_dt = ddss3.Tables[0].Copy();
                                    ds.Tables.Add(release_graph_dt);
                                }
                            }
                        }


                        #region new diffrence

                        try
                        {
                            // matd collects matched rows and more_In_target_dt collects every kind
                            // of mismatch; both take their columns from the first source table
                            // found below.
                            DataTable matd = new DataTable();
                            var custom = ds.Tables["Columnset"];

                            DataTable more_In_target_dt = new DataTable();
                            more_In_target_dt.TableName = "Differences";

                            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                            {
                                var only_in_source = ds.Tables["OnlyA"];
                                var more_In_target = ds.Tables["OnlyB"];
                                var more_difference = ds.Tables["Differences"];
                                var matched_dt = ds.Tables["Matching_Rows"];
                                if (more_difference != null)
                                {
                                    more_In_target_dt = more_difference.Clone();
                                }
                                if (more_difference != null)
                                {
                                    matd = more_difference.Clone();
                                }
                                // The schema is taken from Differences if present, else from
                                // Matching_Rows, else left empty.
                                if (more_difference != null)
                                    more_In_target_dt = more_difference.Clone();
                                else if (matched_dt != null)
                                    more_In_target_dt = matched_dt.Clone();
                                else 
                                    more_In_target_dt = new DataTable();

                                if (more_difference != null)
                                    matd = more_difference.Clone();
                                else if (matched_dt != null)
                                    matd = matched_dt.Clone();
                                else matd = new DataTable();

                                // When neither Differences nor Matching_Rows has columns, the
                                // schema comes from OnlyA, else from OnlyB. The lowercase lookups
                                // still find them, because DataTableCollection falls back to a
                                // case-insensitive match when only one table fits the name.
                                if (more_difference == null || more_difference.Columns.Count==0)
                                {
                                    if (matched_dt == null || matched_dt.Columns.Count == 0)
                                    {
                                        if (only_in_source != null)
                                        {

                                            more_In_target_dt = ds.Tables["onlyA"].Clone();
                                            matd = ds.Tables["onlyA"].Clone();
                                        }
                                        else if (more_In_target != null)
                                        {
                                            more_In_target_dt = ds.Tables["onlyB"].Clone();
                                            matd = ds.Tables["onlyB"].Clone();
                                        }

                                    }
                                }
                                // Only the mismatch table gets the extra RESULT TYPE column; the
                                // matched table keeps the plain cloned schema.
                                more_In_target_dt.Columns.Add(new DataColumn("RESULT TYPE", typeof(string)));
                                more_In_target_dt.TableName = "Differences";

                                // Non-empty tables are passed to ProcessData with the tags A, B
                                // and differences, in that order, all into the same mismatch
                                // table.
                                if (only_in_source != null)
                                {
                                    if (only_in_source.Rows.Count > 0)
                                    {
                                        ProcessData(more_In_target_dt, only_in_source, "A");
                                    }
                                }
                                if (more_In_target != null)
                                {
                                    if (more_In_target.Rows.Count > 0)
                                    {
                                        ProcessData(more_In_target_dt, more_In_target, "B");
                                    }
                                }
                                if (more_difference != null)
                                {
                                    if (more_difference.Rows.Count > 0)
                                    {
                                        ProcessData(more_In_target_dt, more_difference, "differences");
                                    }
                                }
                                if (matched_dt != null)
                                {
                                    if (matched_dt.Rows.Count > 0)
                                    {
                                        // Matched rows go into matd with the tag Matching Rows,
                                        // which keeps them out of the mismatch output.
                                        ProcessData(matd, matched_dt, "Matching Rows");
                                        
                                    }
                                }
                                DataSet dataSet = new DataSet();
                                // change_Column_Text returns the table to keep, so both output
                                // tables are reassigned from its result before they are added to
                                // the output set.
                                more_In_target_dt=  change_Column_Text(more_In_target_dt, custom);
                                matd.TableName = "Matching_Rows";
                                matd = change_Column_Text(matd, custom);
                                // The output set holds the mismatch table first, then
                                // Matching_Rows, Source_Data and Target_Data; each Contains check
                                // skips a name that is already there.
                                dataSet.Tables.Add(more_In_target_dt);
                                try
                                {
                                    if (!dataSet.Tables.Contains("Matching_Rows")) 
                                    dataSet.Tables.Add(matd);
                                }
                                catch { }
                                try
                                {
                                    if (!dataSet.Tables.Contains("Source_Data"))
                                        dataSet.Tables.Add(_Source.Copy());
                                }
                                catch { }
                                try
                                {
                                    if (!dataSet.Tables.Contains("Target_Data"))
                                        dataSet.Tables.Add(_Target.Copy());
                                }
                                catch { }
                                try
                                {
                                    // Each table with at least one row becomes Temp\<cleaned
                                    // name>_<TestCaseId>_<TableName>.csv, e.g.
                                    // X_12_Differences.csv, and an empty table produces no file.
                                    // Unlike the PDF branch, an existing file with the same name
                                    // is overwritten.
                                    foreach (DataTable _dt in dataSet.Tables)
                                    {
                                        if ((_dt as DataTable).Rows.Count > 0)
                                        {
                                            string destinationPath = String.Empty;
                                            var finalFilename = DataCompareLib.Instance.RemoveSpecialCharactersInColumnName(runModel.Model.Name) + "_" + runModel.Model.TestCaseId.ToString();
                                            var name = $"{finalFilename}_{(_dt as DataTable).TableName.ToString()}";
                                            destinationPath = Path.Combine(currentDirectory, name) + ".csv";
                                            try
                                            {
                                                var sb = new StringBuilder();

                                                // Header names are joined by commas without quotes,
                                                // while every data field is quoted with inner quotes
                                                // doubled, so a value He said "hi" is written as "He
                                                // said ""hi""".
                                                var headers = _dt.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray();
                                                sb.AppendLine(string.Join(",", headers));

                                                foreach (DataRow row in (_dt as DataTable).Rows)
                                                {
                                                    var fields = row.ItemArray.Select(field => '"' + field.ToString().Replace("\"", "\"\"") + '"');

                                                    sb.AppendLine(string.Join(",", fields));
                                                }

                                                File.WriteAllText(destinationPath, sb.ToString());
                                            }
                                            catch 
                                            {
                                            }
                                            pdfFile.TestCaseRunDiffpath.Add(destinationPath);

                                        }

                                    }
                                }
                                catch(Exception ex)
                                {

                                    throw ex;
                                }
                              
                            }
                        }
                        catch (Exception exeption)
                        {
                            // Any error in building or writing the DATA tables is logged here, and
                            // the paths added so far stay in the result.
                            Logger4Net.WriteException(exeption);
                        }
                        #endregion
                    }

                }
                catch (Exception exx)
                {
                    Logger4Net.WriteException(exx);
                }

                // The caller reads TestCaseRunDiffpath from this object to decide which files to
                // download.
                return pdfFile;
            }
}
}
