/*
 * Fetches a PDF rendering of a report view for a functional test case and checks it against
 * assertion rules. Benchmark and Run both call GetData, which builds a report URL from a clone of
 * the test case's connection, the object's path, the browser size and Parameters, then downloads
 * the bytes. Benchmark stores them in Data and Run stores them in RunData. A response that begins
 * like an HTML page or a taskResponse element is treated as an error instead of a PDF. RunRules
 * loads RunData into a viewer control and evaluates each rule, either by comparing the whole
 * document with Data or by selecting a text range on one page. Its finally block folds the rule
 * statuses into the job's Status.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;


namespace Selvivik.CommonControls.Model
{
    public class PDFJob : JobBase
    {
        /// <summary>
        /// Backing store for the assertions that RunRules evaluates. The getter creates it lazily.
        /// </summary>
        private ObservableCollection<IRule> _metaDataRules;
        /// <summary>
        /// Bytes from the most recent Run. They are kept apart from Data, which holds the benchmark
        /// bytes that whole-document rules compare against.
        /// </summary>
        private byte[] _runData;
        private string _parameters;
        /// <summary>
        /// A new viewer is created on each RunRules call. HighlightSelection reads its Document, so
        /// it only works after RunRules has loaded one.
        /// </summary>
        private Telerik.Windows.Controls.RadPdfViewer _pdfViewerControl;
        /// <summary>
        /// Id is the Guid's default string form, which includes hyphens. Type is always the PDF
        /// option.
        /// </summary>
        public PDFJob(Guid jobId)
        {
            Id = jobId.ToString();
            Type = DataOption.PDF;
        }

        private void PDFJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The getter never returns null. Assigning null makes the next read create a fresh empty
        /// collection. Run relies on the Count being readable to decide whether to skip, and
        /// CreateDefaultAssertions adds to it directly.
        /// </summary>
        public ObservableCollection<IRule> MetaDataRules
        {
            get
            {
                if (_metaDataRules == null)
                {
                    _metaDataRules = new ObservableCollection<IRule>();
                }
                return _metaDataRules;
            }
            set
            {
                _metaDataRules = value;
                this.OnPropertyChanged(() => this.MetaDataRules);
            }
        }

        /// <summary>
        /// Unlike MetaDataRules and Parameters, setting this raises no property change
        /// notification.
        /// </summary>
        public byte[] RunData
        {
            get { return _runData; }
            set
            {
                _runData = value;
            }
        }
        /// <summary>
        /// The getter turns null into an empty string. This lets GetData call TrimEnd on it without
        /// a null check.
        /// </summary>
        public string Parameters
        {
            get
            {
                if (string.IsNullOrEmpty(_parameters))
                {
                    _parameters = string.Empty;
                }
                return _parameters;
            }
            set
            {
                _parameters = value;
                this.OnPropertyChanged(() => this.Parameters);
            }
        }
        public override DataStoreType ContentType
        {
            get
            {
                return DataStoreType.File;
            }
        }


        /// <summary>
        /// Captures the benchmark. On success Data holds the bytes, Status is Passed, and a default
        /// whole-document assertion is added if no rules exist. An HTML-like response ends as
        /// Error, and an exception ends as Failed.
        /// </summary>
        public override async Task Benchmark(ITestCaseModel testcase)
        {
            try
            {
                // The log is cleared first so messages from an earlier call do not carry into this
                // result.
                RunLog = string.Empty;
                Data = await GetData(testcase);
                if (CheckForHtmlData(this.Data))
                {
                    string errMsg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, errMsg);
                    RunLog = errMsg;
                    Status = RunStatus.Error;
                    return;
                }
                else
                {
                    Status = RunStatus.Passed;
                    CreateDefaultAssertions();
                }
            }
            catch (Exception exception)
            {
                // Data becomes an empty array rather than null. RunRules' Length check then marks
                // whole-document rules as Error instead of comparing.
                Data = new byte[0];
                RunLog = exception.Message;
                Status = RunStatus.Failed;
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Downloads the current PDF into RunData and evaluates MetaDataRules against it. An
        /// exception anywhere outside the rule evaluation empties RunData and sets Status to Error.
        /// </summary>
        public override async Task Run(ITestCaseModel testcase)
        {
            try
            {
                RunLog = string.Empty;
                StartTime = DateTime.Now;
                // With no rules, the method returns before anything is downloaded and the job is
                // marked Skipped.
                if(MetaDataRules.Count == 0)
                {
                    RunLog = "Skipping Run as there are no assertions.";
                    Status = RunStatus.Skipped;
                    return;
                }
                RunData = await GetData(testcase);
                if (CheckForHtmlData(this.RunData))
                {
                    string errMsg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, errMsg);
                    RunLog = errMsg;
                    Status = RunStatus.Error;
                    return;
                }
                else
                {
                    // On a client, RunRules goes through ApplicationDispatcher. On a server it
                    // runs on a dedicated thread, and Run returns as soon as that thread starts.
                    // Status and EndTime are then set later by the thread, not by the time an
                    // awaiting caller resumes.
                    if(!GlobalSharedData.Instance.IsServer)
                    {
                        try
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RunRules(this.MetaDataRules.ToList());

                            });
                        }
                        catch (Exception exception)
                        {
                            RunData = new byte[0];
                            RunLog = exception.Message;
                            Status = RunStatus.Error;
                            Logger4Net.WriteException(exception);
                        }
                        finally
                        {
                            EndTime = DateTime.Now;
                        }
                    }
                    else
                    {
                        // The delegate catches its own exceptions, because nothing outside this
                        // thread can observe them once Run has returned.
                        Thread thread = new Thread(delegate()
                        {
                            try
                            {
                                RunRules(this.MetaDataRules.ToList());
                            }
                            catch (Exception exception)
                            {
                                RunLog = exception.Message;
                                Status = RunStatus.Error;
                                Logger4Net.WriteException(exception);
                            }
                            finally
                            {
                                EndTime = DateTime.Now;
                            }
                            // Starts a message loop so dispatcher work queued to this thread can
                            // still run after the rules finish, then shuts it down.
                            Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                            Dispatcher.Run();
                        });

                        // RunRules creates a WPF viewer control, and WPF requires an STA thread.
                        // IsBackground keeps this thread from holding the process open.
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                RunData = new byte[0];
                RunLog = exception.Message;
                Status = RunStatus.Error;
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Downloads the report as PDF bytes. IsVerified is false while the download runs and
        /// becomes true only if GetReportData returns, so an exception leaves it false.
        /// </summary>
        public async Task<byte[]> GetData(ITestCaseModel testcase)
        {
            byte[] reportData = null;

            IsVerified = false;
            // A test case that is not a FunctionalTestCaseModel yields null here. The BIConnection
            // accesses that follow then throw, and Benchmark or Run catch the exception.
            FunctionalTestCaseModel functionalTC = testcase as FunctionalTestCaseModel;

            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            var data = Selvivik.Data.TreeModelData.Instance.Collection[0].Children.Where(c => c.Id == functionalTC.BIConnection.Id).FirstOrDefault();
            int WaitTime = 0;
            // If the configured timeout is not an integer, TryParse leaves WaitTime at 0. That
            // value is passed to GetReportData.
            Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out WaitTime);
            var prop = new Selvivik.Entities.BrowserProperties(functionalTC.UniqueKey, functionalTC.BIConnection.SelectedBrowser, WaitTime, functionalTC.BIConnection.Mapping);
            var _TableauDataService = new Selvivik.Data.TableauDataService();

            // The content URL change below is made on the clone, not on functionalTC.BIConnection.
            BIModel biConnection = (BIModel)functionalTC.BIConnection.Clone();
            TableauObject obj = (TableauObject)functionalTC.BiObject;
            biConnection.tableau_content_url = obj.Path;
            string workBookName = string.Empty;
            // When the job belongs to a parent task, that task's object name replaces the last
            // path segment of both the content URL and the path.
            if (this.ParentTask != null)
            {
                workBookName = this.ParentTask.BiObject.GetActualName();
            }
            string path = obj.Path;

            if (!string.IsNullOrEmpty(workBookName))
            {
                // Both values must contain a '/', otherwise Substring(0, -1) throws. Example: with
                // url and path "a/b/Old" and workbook " Sales Q1 ", the url becomes "a/b/ Sales Q1
                // " and the path "a/b/SalesQ1". Only the path is trimmed and has its spaces
                // removed.
                biConnection.tableau_content_url = biConnection.tableau_content_url.Substring(0, biConnection.tableau_content_url.LastIndexOf('/')) + "/" + workBookName;
                path = obj.Path.Substring(0, obj.Path.LastIndexOf('/')) + "/" + workBookName.Trim().Replace(" ", string.Empty);
            }

            // Example suffix with BrowserWidth 1200, BrowserHeight 800 and Parameters
            // "Region=West&": "&:toolbar=no&:size=1200,800&:tabs=yes;&Region=West". Trailing '&'
            // is stripped from Parameters here and from the finished URL at the next step, so an
            // empty Parameters leaves no dangling '&' at the end.
            var TableauUrl = TableauServiceContext.GetTableauUrl(biConnection, obj.Type, path, "PDF", obj.SiteId, obj.ViewId, obj.WorkBookId, string.Format("&:toolbar=no&:size={0},{1}&:tabs=yes;{2}", this.BrowserWidth, this.BrowserHeight, "&" + this.Parameters.TrimEnd(new char[] { '&' })));

            reportData = Selvivik.Data.BIOperationsManager.Instance.GetReportData(biConnection, obj.Type, TableauUrl.TrimEnd(new char[] { '&' }), "", 1000, WaitTime, "PDF", "", false);

            IsVerified = true;
            return reportData;
        }
                  
        public override async Task Set(ITestCaseModel testCase)
        {
           
        }
        /// <summary>
        /// Adds one assertion only when the job has none, so calling Benchmark again does not pile
        /// up defaults. The rule compares the whole document with the benchmark in text mode.
        /// </summary>
        public void CreateDefaultAssertions()
        {
            try
            {
                if (this.MetaDataRules.Count == 0)
                {
                    // The Id is a Guid with its hyphens removed, giving 32 hex characters.
                    // Random.Next(1, 999) excludes its upper bound, so names run from Rule_1 to
                    // Rule_998 and can repeat.
                    PdfRuleModel rule = new PdfRuleModel()
                    {
                        Id = Guid.NewGuid().ToString().Replace("-", string.Empty),
                        Name = string.Format("Rule_{0}", new Random().Next(1, 999)),
                        Type = FunctionalRuleType.Assertion,
                        Condition = RuleCondition.Tableau_CompareDataWithBM,
                        ConditionValue = EPDFCompare.Text.ToString()
                    };
                    this.MetaDataRules.Add(rule);
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Loads RunData into a fresh viewer, evaluates each rule, builds Assertion_Message, and
        /// finally derives Status. Each rule's failure is caught separately, so one bad rule does
        /// not stop the rest from running.
        /// </summary>
        public void RunRules(List<IRule> rules)
        {
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "STARTED RUNNING PDF RULES");
            try
            {
                _pdfViewerControl = new Telerik.Windows.Controls.RadPdfViewer();
                // Reading all at once makes the imported document's pages available for the
                // page-count check and the text selection below.
                _pdfViewerControl.DefaultFormatProviderSettings = Telerik.Windows.Documents.Fixed.FormatProviders.FormatProviderSettings.ReadAllAtOnce;
                _pdfViewerControl.Mode = Telerik.Windows.Documents.Fixed.UI.FixedDocumentViewerMode.TextSelection;
                // With null RunData the Document stays null. The method then logs and returns at
                // the next check, and the finally block still sets Status.
                if (this.RunData != null)
                {
                    bool isHtmlString = CheckForHtmlData(this.RunData);
                    if (isHtmlString)
                    {
                        string errMsg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, errMsg);
                        this.RunLog = errMsg;
                        this.Status = RunStatus.Error;
                        return;
                    }
                    var stream = new MemoryStream(this.RunData);
                    Telerik.Windows.Documents.Fixed.FormatProviders.FormatProviderSettings settings = new Telerik.Windows.Documents.Fixed.FormatProviders.FormatProviderSettings(Telerik.Windows.Documents.Fixed.FormatProviders.ReadingMode.AllAtOnce);
                    var pdfProvider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider(stream, settings);
                    // Import parses the whole document in memory from RunData. A malformed PDF
                    // throws here and reaches the outer catch.
                    var pdfToRun = pdfProvider.Import();
                    _pdfViewerControl.Document = pdfToRun;
                }

                if (_pdfViewerControl.Document == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => this.RunLog = this.RunLog + Environment.NewLine + " unable to load pdf document." );
                    return;
                }
                try
                {
                    foreach (var item in rules)
                    {
                        PdfRuleModel _rule = item as PdfRuleModel;
                        try
                        {
                            // A whole-document comparison rule needs both benchmark and run bytes.
                            // Any other condition is evaluated against text selected from one
                            // page.
                            if (_rule.Condition == RuleCondition.Tableau_CompareDataWithBM)
                            {
                                if(this.Data==null || this.Data.Length == 0 || RunData == null || RunData.Length == 0)
                                {
                                    this.RunLog =  this.RunLog + "No PDF Data available while running rule " + _rule.Name;
                                    _rule.RunStatus = RunStatus.Error;
                                }
                                else
                                {
                                    FullPDFCompare(_rule);
                                }
                            }

                            else
                            {
                                // The selection work runs through ApplicationDispatcher because it
                                // acts on the viewer. targetSelection is read right after
                                // Dispatch, so it holds the selected text only once the delegate
                                // has run.
                                string targetSelection = string.Empty;
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    _rule.RunStatus = RunStatus.Running;
                                    _rule.IsRunning.SetBusyIndicator(true);
                                    // PageNumber is 1-based. For example, page 3 of a 2-page
                                    // document marks the rule Skipped and clears its busy
                                    // indicator without selecting anything.
                                    if (_rule.PageNumber > _pdfViewerControl.Document.Pages.Count)
                                    {
                                        _rule.RunStatus = RunStatus.Skipped;
                                        _rule.IsRunning.SetBusyIndicator(false);
                                        return;
                                    }
                                    this.HighlightSelection(_rule);
                                    targetSelection = _pdfViewerControl.Document.Selection.GetSelectedText();
                                });
                                _rule.TargetSelectionText = targetSelection;
                                _rule.Evaluate(targetSelection);
                            }
                            // Any rule not ending as Passed or Success marks the job Failed for
                            // now. The finally block recomputes Status from all the rules
                            // afterwards.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                if(_rule.RunStatus != RunStatus.Passed && _rule.RunStatus != RunStatus.Success)
                                {
                                    Status = RunStatus.Failed;
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "EXCEPTION WHILE RUNNING PDF RULES");
                            // The rule is marked Error and its busy indicator is cleared, so it is
                            // not left showing as running after an exception.
                            _rule.RunStatus = RunStatus.Error;
                            RunLog += ex.Message;
                            _rule.IsRunning.SetBusyIndicator(false);
                        }
                    }
                    // Only Success counts as a pass in this message. Example: with 3 rules, 2
                    // Success and 1 Failed, the message reads "1 out of 3  Assertion(s) Failed".
                    // When every rule succeeds, it stays empty.
                    this.Assertion_Message = string.Empty;
                    if(rules.Count > 0)
                    {
                        if(rules.Where(p=>!(p as PdfRuleModel).RunStatus.Equals(RunStatus.Success)).Count() > 0)
                        {
                            this.Assertion_Message = rules.Where(p => !(p as PdfRuleModel).RunStatus.Equals(RunStatus.Success)).Count() + " out of " + rules.Count() + "  Assertion(s) Failed";
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(Ex);
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "EXCEPTION WHILE RUNNING PDF RULES");
                }
            }
            catch (Exception Ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(Ex);
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "EXCEPTION WHILE RUNNING PDF RULES");
            }
            finally
            {
                // Status comes from MetaDataRules, not from the rules argument. If all rules are
                // Passed or Success, Status is Passed. Any Error makes it Error, and Failed
                // without Error makes it Failed. Otherwise the earlier value stays: for example,
                // one Success and one Skipped gives 1 ≠ 2 with no fails or errors. An empty
                // collection gives Passed.
                if(this.MetaDataRules.Count() > 0)
                {
                    var noOfpass = this.MetaDataRules.Where(p => (p as PdfRuleModel).RunStatus.Equals(RunStatus.Passed)).Count() + this.MetaDataRules.Where(p => (p as PdfRuleModel).RunStatus.Equals(RunStatus.Success)).Count();
                    var noOfFails = this.MetaDataRules.Where(p => (p as PdfRuleModel).RunStatus.Equals(RunStatus.Failed)).Count();
                    var noOfErrors = this.MetaDataRules.Where(p => (p as PdfRuleModel).RunStatus.Equals(RunStatus.Error)).Count();
                    if(noOfpass == this.MetaDataRules.Count)
                    {
                        this.Status = RunStatus.Passed;
                    }else if(noOfFails > 0 && noOfErrors==0)
                    {
                        this.Status = RunStatus.Failed;
                    }else if(noOfErrors>0)
                    {
                        this.Status = RunStatus.Error;
                    }
                }
                else
                {
                    this.Status = RunStatus.Passed;
                }
            }
        }

        /// <summary>
        /// Selects the text between StartIndex and EndIndex on the rule's page, converting the
        /// 1-based PageNumber to a page index. An out-of-range page or index is logged and
        /// swallowed, so the previous selection remains.
        /// </summary>
        public void HighlightSelection(PdfRuleModel pdfRule)
        {
            try
            {
                Telerik.Windows.Documents.Fixed.Text.TextPosition start = new Telerik.Windows.Documents.Fixed.Text.TextPosition(_pdfViewerControl.Document.Pages[pdfRule.PageNumber - 1], pdfRule.StartIndex);
                Telerik.Windows.Documents.Fixed.Text.TextPosition end = new Telerik.Windows.Documents.Fixed.Text.TextPosition(_pdfViewerControl.Document.Pages[pdfRule.PageNumber - 1], pdfRule.EndIndex);
                _pdfViewerControl.Document.Selection.SetSelection(start, end);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Turns ComparePdfData's output into a rule status. An empty result means the documents
        /// matched and gives Success. The HTML message gives Error. A non-empty result containing
        /// any comma-separated fail string from configuration gives Failed, and any other result
        /// gives Success.
        /// </summary>
        private void FullPDFCompare(PdfRuleModel rule)
        {
            string result = ComparePdfData(this.Data, this.RunData, rule.ConditionValue);
            bool hasFailedString = false;
            string failString = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
            string[] separator = new string[] { "," };
            string[] strings = failString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in strings)
            {
                // The match is a case-insensitive substring test. Example: with fail strings
                // "differ,error", the result "PDF : Files have different texts" contains "differ",
                // so the rule fails.
                if (result.ToLower().Contains(s.ToLower()))
                {
                    hasFailedString = true;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(result) && result.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
            {
                this.RunLog = this.RunLog + "PDF : " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                rule.RunStatus = RunStatus.Error;
                return;
            }else if (!string.IsNullOrEmpty(result))
            {
                if (hasFailedString)
                {
                    this.RunLog = this.RunLog + "PDF : " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                    rule.RunStatus = RunStatus.Failed;
                    return;
                }
                
            }
            rule.RunStatus = RunStatus.Success;
        }

        private bool ValidateInputs(PdfRuleModel rule)
        {
            return true;
        }
        /// <summary>
        /// Returns an empty string for a match, otherwise a message or the tool's output. The input
        /// "Appearance" selects the configured appearance string and any other value selects the
        /// text string. Both byte arrays are checked for HTML and written to temporary files before
        /// a branch runs. The configuration flags pick between the command-line compare tool, the
        /// compare executable, and text extraction.
        /// </summary>
        private string ComparePdfData(byte[] benchmarkData, byte[] target, string compareType = "Text")
        {
            string appearanceString = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
            string textString = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
            compareType = compareType == "Appearance" ? appearanceString : textString;
            string Result = string.Empty;
            string Text1 = string.Empty;
            string Text2 = string.Empty;
            var isHtmlString = CheckForHtmlData(benchmarkData);
            if (isHtmlString)
            {
                Result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, Result);
                return Result;
            }
            isHtmlString = CheckForHtmlData(target);
            if (isHtmlString)
            {
                Result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, Result);
                return Result;
            }
            // Both files are written before either result is checked, so a failure on the second
            // file is still reported with its own message.
            string sourceFile1 = CreatePdfFile(benchmarkData);
            string sourceFile2 = CreatePdfFile(target);
            
            if (string.IsNullOrEmpty(sourceFile1))
            {
                Result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, Result);
                return Result;
            }
            if (string.IsNullOrEmpty(sourceFile2))
            {
                Result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, Result);
                return Result;
            }
            // The configured compare executable and pdftotext.exe must both exist in the executing
            // directory, even for a branch that uses neither.
            string _Folder = Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory;
            string pdfExeName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
            string commandToComparePdf = Path.Combine(_Folder, pdfExeName);
            if (!File.Exists(commandToComparePdf))
            {
                Result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, Result);
                return Result;
            }

            string commandToToText = Path.Combine(_Folder, "pdftotext.exe");
            if (!File.Exists(commandToToText))
            {
                Result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, Result);
                return Result;
            }
            Result = string.Empty;
            // A missing or unparsable flag makes TryParse yield false. The command-line tool takes
            // precedence over both other branches.
            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out bool useComparePdf);
            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out bool useComparePDFCMD);
            if (useComparePDFCMD)
            {
                string comamndPath = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                string command = Path.Combine(comamndPath, "comparepdfcmd.exe");
                string tempOpacity = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                double opacity = Convert.ToDouble(tempOpacity);
                string tempdpi = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                double dpi = Convert.ToDouble(tempdpi);
                string gstrAppearance = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                string gstrText = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                string gstrType = compareType == appearanceString ? gstrAppearance : gstrText;
                string color = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                string viewport = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                // Example with placeholder settings (type T, opacity 0.5, viewport V, dpi 96,
                // color C): -c T  -opacity  0.5 -viewport V -dpi 96 -color C "file1" "file2". The
                // doubles are formatted with the current culture.
                string argument = string.Format(@"{0} ""{1}"" ""{2}""", @"-c " + gstrType + @"  -opacity  " + opacity + @" -viewport " + viewport + @" -dpi " + dpi + @" -color " + color, sourceFile1, sourceFile2);
                 
                try
                {
                    Result = ComparePdfCommand(command, argument);
                }
                catch (Exception exp)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(exp);
                    throw;
                }
            }
            else if (compareType == appearanceString && useComparePdf != false)
            {
                Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(sourceFile1);
                Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(sourceFile2);
                string argument = string.Format(@"{0} ""{1}"" ""{2}""", compareType, sourceFile1, sourceFile2);
                try
                {
                    Result = ComparePdfCommand(commandToComparePdf, argument);
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + Result);
                }
                catch (Exception exp)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(exp);
                    throw;
                }
                finally
                {
                    // The temporary files are deleted whether the comparison returns or throws.
                    File.Delete(sourceFile1);
                    File.Delete(sourceFile2);
                }
            }
            else
            {
                try
                {
                    // Each file's text is extracted and then passed through ParsePDFDocumentData
                    // before comparing. The comparison ignores case and surrounding whitespace: "
                    // Total 5 " and "total 5" count as equal and give an empty result.
                    Text1 = Selvivik.Data.PDFDateParser.ReadTextFromPdf(sourceFile1);
                    Text1 = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(Text1);
                    Text2 = Selvivik.Data.PDFDateParser.ReadTextFromPdf(sourceFile2);
                    Text2 = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(Text2);
                    if (string.Compare(Text1.ToLower().Trim(), Text2.ToLower().Trim()) == 0)
                    {
                        Result = string.Empty;
                    }
                    else
                    {
                        Result = "PDF : Files have different texts";
                    }
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + Result);
                }
                catch (Exception exp)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(exp);
                    throw;
                }
                finally
                {
                    File.Delete(sourceFile1);
                    File.Delete(sourceFile2);
                }
            }
            return Result;
        }
        /// <summary>
        /// The tool's captured output becomes the comparison result.
        /// </summary>
        private string ComparePdfCommand(string comamnd, string argument)
        {
            string result = string.Empty;
            try
            {
                // The executable path is quoted so folders with spaces still start the process.
                // Any failure is logged and rethrown to the caller.
                System.Diagnostics.ProcessStartInfo process = new System.Diagnostics.ProcessStartInfo(@"""" + comamnd + @"""", argument);
                result = RunCommands.GetCommandOutputSimple(process, true);
            }
            catch (Exception ex)
            {
                result = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw;
            }
            return result;
        }
        /// <summary>
        /// Same as ComparePdfCommand, except that failures are logged and an empty string is
        /// returned instead of rethrowing.
        /// </summary>
        private string CompareTextCommand(string comamnd, string argument)
        {
            string result = string.Empty;
            try
            {
                System.Diagnostics.ProcessStartInfo process = new System.Diagnostics.ProcessStartInfo(@"""" + comamnd + @"""", argument);
                result = RunCommands.GetCommandOutputSimple(process, true);
            }
            catch (Exception ex)
            {
                result = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return result;
        }
        /// <summary>
        /// Writes the bytes to a new Guid-named .pdf in the Report folder under AppDirectory,
        /// creating the folder if needed. It returns the path, or an empty string if writing fails,
        /// which ComparePdfData turns into an error message.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            string path = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Report");
            string file = Path.Combine(path, Guid.NewGuid().ToString() + ".pdf");
            if (!File.Exists(file))
            {
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                try
                {
                    using (FileStream FileStream1 = new FileStream(file, FileMode.Create, FileAccess.Write))
                    {
                        FileStream1.Write(data, 0, data.Length);
                        FileStream1.Close();
                    }
                    return file;
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
            return string.Empty;
        }
        

        
        /// <summary>
        /// Decodes the bytes as text and checks whether the trimmed text starts with "&lt;!DOCTYPE"
        /// or "&lt;taskResponse". The test is case-sensitive, so "&lt;!doctype html&gt;" is not
        /// detected. Because of the trim, leading whitespace before either prefix does not matter.
        /// </summary>
        private bool CheckForHtmlData(byte[] benchmarkData)
        {
            bool isHtmlString = false;
            using (var stream = new StreamReader(new MemoryStream(benchmarkData)))
            {
                string benchMarkString = stream.ReadToEnd();
                if (benchMarkString.Trim().StartsWith("<!DOCTYPE") || benchMarkString.Trim().StartsWith("<taskResponse"))
                {
                    isHtmlString = true;
                }
            }
            return isHtmlString;
        }
    }
}
