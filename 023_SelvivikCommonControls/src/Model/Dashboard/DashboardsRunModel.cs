/*
 * Holds the result of one dashboard run as a view model. Statuses, times and text properties raise
 * change notices when set, while ids, data and durations are plain properties that raise none.
 * CheckResultFileLocation makes sure the run's output exists on disk, writing ResultData to a
 * Dashboard folder under the application directory when SourceFile does not name an existing file.
 * ComparePrompts_Run turns the benchmark's prompts (from Model) and the run's prompts into tables,
 * compares them and records the outcome in Prompt_Differences.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Dashboard
{
    /// <summary>
    /// One run of a dashboard test case in a test plan run: the dashboard (Model), the file and
    /// prompts the run got, and how they compare with the dashboard's benchmark.
    /// </summary>
    public partial class DashboardsRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// These are the backing fields of the notifying properties; the string fields start empty
        /// and their setters keep them non-null.
        /// </summary>
        private EStatus _runStatus;
        private EStatus _prompt_RunStatus;
        private EStatus _prompt_Differences;
        private EStatus _differences;
        private string _message = string.Empty;
        private string _sourceFile = string.Empty;
        private string _disposition = string.Empty;
        private string _testExecutionStatus = string.Empty;
        private DateTime? _startTime;
        private DateTime? _endTime;
        private PromptModelCollection _prompt_RS_ModelCollection;

        /// <summary>
        /// These auto-properties raise no change notice, so a view bound to them does not refresh
        /// when they are set.
        /// </summary>
        public int Id { get; set; }
        public int TestplanRunId { get; set; }
        public int TestCaseId { get; set; }
        public string RunUser { get; set; }
        public string PageName { get; set; }
        public DashboardModel Model { get; set; }
        /// <summary>The plan run this result belongs to, when it is shown under its run history.</summary>
        public DashboardRunHistory Run1 { get; set; }
        public DashBoardRunTypes DashboardRunType { get; set; }
        /// <summary>The session cookies the run's requests go out with.</summary>
        public CookieContainer Container { get; set; }
        public byte[] ResultData { get; set; }
        public bool run_completed { get; set; }
        public double RunDuration { get; set; }
        public DateTime? BenchmarkStartTime { get; set; }
        public DateTime? BenchmarkEndTime { get; set; }
        public CompareResults Prompt_CompareResults { get; set; }

        /// <summary>
        /// A notice is raised on every set, even when the value is unchanged. DisplayName is
        /// computed from RunStatus but gets no notice of its own here.
        /// </summary>
        public EStatus RunStatus
        {
            get { return _runStatus; }
            set { _runStatus = value; OnPropertyChanged(() => RunStatus); }
        }
        public EStatus Prompt_RunStatus
        {
            get { return _prompt_RunStatus; }
            set { _prompt_RunStatus = value; OnPropertyChanged(() => Prompt_RunStatus); }
        }
        public EStatus Prompt_Differences
        {
            get { return _prompt_Differences; }
            set { _prompt_Differences = value; OnPropertyChanged(() => Prompt_Differences); }
        }
        public EStatus Differences
        {
            get { return _differences; }
            set { _differences = value; OnPropertyChanged(() => Differences); }
        }
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; OnPropertyChanged(() => StartTime); }
        }
        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; OnPropertyChanged(() => EndTime); }
        }
        public string Message
        {
            get { return _message; }
            // A null is stored as empty, and the notice is still raised.
            set { _message = value ?? string.Empty; OnPropertyChanged(() => Message); }
        }
        /// <summary>The file the run's output was saved to.</summary>
        public string SourceFile
        {
            get { return _sourceFile; }
            set { _sourceFile = value ?? string.Empty; OnPropertyChanged(() => SourceFile); }
        }
        public string Disposition
        {
            get { return _disposition; }
            set { _disposition = value ?? string.Empty; OnPropertyChanged(() => Disposition); }
        }
        public string TestExecutionStatus
        {
            get { return _testExecutionStatus; }
            set { _testExecutionStatus = value ?? string.Empty; OnPropertyChanged(() => TestExecutionStatus); }
        }
        public PromptModelCollection Prompt_RS_ModelCollection
        {
            // The collection is created empty on first read, without a notice, so
            // ComparePrompts_Run always has a run collection. Setting it to null lets the next
            // read create a fresh empty one.
            get { return _prompt_RS_ModelCollection ?? (_prompt_RS_ModelCollection = new PromptModelCollection()); }
            set { _prompt_RS_ModelCollection = value; OnPropertyChanged(() => Prompt_RS_ModelCollection); }
        }

        /// <summary>
        /// True when the run's output file is there; a result loaded from the repository
        /// (ResultData) is first written to the program's Dashboard folder, as a benchmark is.
        /// </summary>
        public bool CheckResultFileLocation()
        {
            // An existing file takes precedence, and ResultData is not written again.
            if (!string.IsNullOrEmpty(SourceFile) && File.Exists(SourceFile))
                return true;
            // With no file and no stored bytes there is nothing to write, so the method returns
            // false and SourceFile stays as it was.
            if (ResultData == null || ResultData.Length == 0)
                return false;
            try
            {
                string folder = Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");
                Directory.CreateDirectory(folder);
                // Up to the first four bytes decide the type: if they decode as "%PDF" the file
                // gets .pdf, and anything else, including data shorter than four bytes, gets
                // .html.
                string ext = System.Text.Encoding.UTF8.GetString(ResultData, 0, Math.Min(4, ResultData.Length)) == "%PDF" ? ".pdf" : ".html";
                // The name comes from Model.PageName when Model is set, otherwise from PageName
                // (null is read as empty). Every invalid file-name character and every space
                // becomes '_', so "Sales Q1/Q2" becomes "Sales_Q1_Q2".
                string name = string.Concat((Model == null ? PageName ?? string.Empty : Model.PageName).Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ' ' ? '_' : c));
                // For example, page "Sales Q1", TestCaseId 7, Id 42 and PDF bytes give
                // Dashboard\Sales_Q1_Result_7_42.pdf under the application directory; setting
                // SourceFile raises its notice before the bytes are written.
                SourceFile = Path.Combine(folder, name + "_Result_" + TestCaseId + "_" + Id + ext);
                // An existing file of the same name is overwritten.
                File.WriteAllBytes(SourceFile, ResultData);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a folder or file that cannot be written, is logged and
                // reported as false.
                Logger4Net.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Compares the prompts the run read with the benchmark's prompts, row by row, and sets
        /// Prompt_Differences from the outcome.
        /// </summary>
        public void ComparePrompts_Run()
        {
            try
            {
                // This needs Model; a null Model throws here, the exception is caught below, and
                // Prompt_Differences becomes Error.
                DataTable benchmark = Model.Prompt_BM_ModelCollection.PromptModelCollectionToDataTable();
                DataTable run = Prompt_RS_ModelCollection.PromptModelCollectionToDataTable();
                // The tables are compared with a new, empty RunSettingsCollection, and the full
                // result is kept in Prompt_CompareResults for later reading.
                Prompt_CompareResults = new FilterDataTable_Report().DiffCompareTables(benchmark, run, new RunSettingsCollection());
                // IsDataEqual is consulted only after a successful comparison; a comparison that
                // did not complete gives Error, not Differences_Found.
                if (Prompt_CompareResults.SuccessfullyCompared)
                    Prompt_Differences = Prompt_CompareResults.IsDataEqual ? EStatus.No_Differences : EStatus.Differences_Found;
                else
                    Prompt_Differences = EStatus.Error;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // Any exception, whether from building the tables or from comparing them, is
                // logged and ends as Error. Prompt_CompareResults keeps its earlier value if the
                // exception came before it was set.
                Prompt_Differences = EStatus.Error;
            }
        }
    }
}
