/*
 * Backs a WPF screen where PDF check rules are defined, tried and run against a job's PDF output.
 * OnViewModelLoaded must run first: it pulls the test plan, test case, settings, connection and
 * PDFJob out of CurrentStep_Mapping.Parameters, loads the job's benchmark bytes into a displayed
 * document, and copies the job's MetaDataRules into RulesCollection. The commands then work on
 * that shared state. Save and remove keep RulesCollection and CurrentJob.MetaDataRules in step and
 * raise the save event. Test highlights a rule's text range in the displayed document. Run fetches
 * fresh output and hands the rules to the job. Differences writes both PDFs to disk and opens an
 * external compare tool. Handlers for global events are attached in the constructor and detached
 * only when the owning test plan closes.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Commands.Descriptors;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.FormatProviders;
using Telerik.Windows.Documents.Fixed.Text;
using Selvivik.Common.Data;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Most commands read CurrentJob, Testcase and CurrentStep_Mapping, which only
    /// OnViewModelLoaded assigns, so a command that runs before loading fails inside its own try
    /// block and is logged.
    /// </summary>
    public class PdfRulesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Set by Dispose(bool) so that DataCompareModel and CurrentStep_Mapping are disposed at
        /// most once, even when both Dispose and DisposeViewModel are called.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Assigned from the "Job" parameter in OnViewModelLoaded. Save, remove, benchmark, run and
        /// differences all dereference it, and its MetaDataRules list is kept as a mirror of
        /// RulesCollection.
        /// </summary>
        public PDFJob CurrentJob { get; set; }
        /// <summary>
        /// Builds two separate document sources from the same bytes, each with its own MemoryStream
        /// so their read positions are independent. PDFDocument is the one shown and selected in;
        /// Temp_PDFDocument is kept unchanged so ClearDataAction can swap it back in. A null array
        /// leaves both properties as they were.
        /// </summary>
        private void LoadPDFDocument(byte[] pdfdata)
        {
            if (pdfdata != null)
            {
                var pdfStream = new System.IO.MemoryStream(pdfdata);
                var formatProviderSettings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                this.PDFDocument = new PdfDocumentSource(pdfStream, formatProviderSettings);

                var tempPdfStream = new System.IO.MemoryStream(pdfdata);
                var tempformatProviderSettings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                this.Temp_PDFDocument = new PdfDocumentSource(tempPdfStream, tempformatProviderSettings);
            }
        }

        /// <summary>
        /// Re-runs the full parameter load, then blanks Message. This clears, for example, a RunLog
        /// left there by a failed benchmark.
        /// </summary>
        public void RefreshModelLoaded()
        {
            this.OnViewModelLoaded();
            this.Message = string.Empty;
        }

        /// <summary>
        /// Raised by HighlightSelection with the one-based page number in Data, before the
        /// selection is set. It is raised only when a handler is attached and the process is not
        /// the server.
        /// </summary>
        public event EventHandler<CommonEventArgs> SetCurrentPageOnPdf;

        #region Properties
        /// <summary>
        /// Filled from the TestCase parameter. Its Id goes into save events, and the run and filter
        /// code cast it to FunctionalTestCaseModel.
        /// </summary>
        public ITestCaseModel Testcase { get; set; }

        private TestPlan _testPlan;

        /// <summary>
        /// The getter never returns null. When OnViewModelLoaded stores a null because the
        /// parameter is not a TestPlan, the next read creates an empty TestPlan instead.
        /// </summary>
        public TestPlan TestPlan
        {
            get
            {
                if (_testPlan == null)
                {
                    _testPlan = new TestPlan();
                }
                return _testPlan;
            }
            set
            {
                _testPlan = value;
            }
        }

        private BIModel _biConnection;

        /// <summary>
        /// Like TestPlan, a null assignment is replaced by an empty BIModel on the next read, so
        /// UserCollection can always read Mapping.
        /// </summary>
        public BIModel BIConnection
        {
            get
            {
                if (_biConnection == null)
                {
                    _biConnection = new BIModel();
                }
                return _biConnection;
            }
            set
            {
                _biConnection = value;
                OnPropertyChanged(() => BIConnection);
            }
        }

        /// <summary>
        /// Recomputed on every read from the shared tree data, keyed by the current connection's
        /// Mapping. Nothing is cached here.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                return TreeModelData.Instance.GetUserCollection(BIConnection.Mapping);
            }
        }

        private CancellationTokenSource _taskCanceller;

        /// <summary>
        /// OnViewModelLoaded replaces this with a new source on every load. The close handler
        /// cancels whichever source is current before it disposes the view model.
        /// </summary>
        public CancellationTokenSource TaskCanceller
        {
            get
            {
                if (_taskCanceller == null)
                {
                    _taskCanceller = new CancellationTokenSource();
                }
                return _taskCanceller;
            }
            set
            {
                _taskCanceller = value;
                OnPropertyChanged(() => TaskCanceller);
            }
        }

        private DataCompareSettings _settings;

        /// <summary>
        /// The setter also writes the value into CurrentStep_Mapping.Parameters, so
        /// CurrentStep_Mapping must already be assigned before Settings is set.
        /// </summary>
        public DataCompareSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new DataCompareSettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }

        private DataCompareModel _dataCompareModel;

        /// <summary>
        /// Read back into the step parameters on Back and Next navigation, and disposed through the
        /// getter in Dispose(true).
        /// </summary>
        public DataCompareModel DataCompareModel
        {
            get
            {
                if (_dataCompareModel == null)
                {
                    _dataCompareModel = new DataCompareModel();
                }
                return _dataCompareModel;
            }
            set
            {
                _dataCompareModel = value;
                OnPropertyChanged(() => DataCompareModel);
            }
        }

        private IsBusyModel _isBusyModel;

        /// <summary>
        /// One busy indicator is shared by every command. NavigationAction refuses to navigate
        /// while it reports IsBusy, except on the server.
        /// </summary>
        public IsBusyModel BusyModel
        {
            get
            {
                if (_isBusyModel == null)
                {
                    _isBusyModel = new IsBusyModel();
                }
                return _isBusyModel;
            }
            set
            {
                _isBusyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }

        private string _message;

        /// <summary>
        /// The getter turns a null into an empty string, so bindings never see null.
        /// </summary>
        public string Message
        {
            get
            {
                if (string.IsNullOrEmpty(_message))
                {
                    _message = string.Empty;
                }
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        ProgressBarItem _currentStep;

        /// <summary>
        /// Holds the Parameters bag that the whole view model reads from and writes to. Any
        /// non-null value assigned here is marked selected and gets a fixed header colour;
        /// assigning null skips that step.
        /// </summary>
        public ProgressBarItem CurrentStep_Mapping
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                if (value != null)
                {
                    value.IsSelected = true;
                    value.HeaderBackground = "#113850";
                }
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }

        /// <summary>
        /// Supplied once through the constructor and exposed read-only through CommandDescriptors.
        /// </summary>
        private readonly CommandDescriptors commandDescriptors;

        /// <summary>
        /// Gets the command descriptors.
        /// </summary>
        /// <value>The command descriptors.</value>
        public CommandDescriptors CommandDescriptors
        {
            get { return this.commandDescriptors; }
        }

        private PdfDocumentSource _PDFDocument;
        /// <summary>
        /// The document the user sees. HighlightSelection sets its Selection, and TestRuleAction
        /// reads the selected text back from it.
        /// </summary>
        public PdfDocumentSource PDFDocument
        {
            get { return this._PDFDocument; }
            set
            {
                this._PDFDocument = value;
                this.OnPropertyChanged("PDFDocument");
            }
        }

        private PdfDocumentSource _temp_PDFDocument;
        /// <summary>
        /// The untouched second copy made by LoadPDFDocument, used only by ClearDataAction.
        /// </summary>
        public PdfDocumentSource Temp_PDFDocument
        {
            get { return this._temp_PDFDocument; }
            set
            {
                this._temp_PDFDocument = value;
                this.OnPropertyChanged("Temp_PDFDocument");
            }
        }


        /// <summary>
        /// Returns Commands
        /// </summary>
        private ObservableCollection<RuleCondition> _ruleCommandsList;

        /// <summary>
        /// InitializeData fills this with every RuleCondition value, giving the list of conditions
        /// the user can pick from.
        /// </summary>
        public ObservableCollection<RuleCondition> RuleCommandsList
        {
            get
            {
                if (_ruleCommandsList == null)
                {
                    _ruleCommandsList = new ObservableCollection<RuleCondition>();
                }
                return _ruleCommandsList;
            }
            set
            {
                _ruleCommandsList = value;
                OnPropertyChanged(() => RuleCommandsList);
            }
        }


        /// <summary>
        /// A new dictionary is built on each read, with the Text and Appearance display strings
        /// taken from configuration. KeyValuePair equality compares key and value, so a stored
        /// selection still equals an entry from a later read as long as the configuration is the
        /// same.
        /// </summary>
        public Dictionary<EPDFCompare, string> PDFCompareTypesCollection
        {
            get
            {
                var diffAppearanceString = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
                var diffTextString = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();

                return new Dictionary<EPDFCompare, string>()
                    {
                        {EPDFCompare.Text, diffTextString},
                        {EPDFCompare.Appearance, diffAppearanceString}
                    };
            }
        }

        private KeyValuePair<EPDFCompare, string> _selectedComparisionType;
        /// <summary>
        /// An unset field equals the default pair (default enum key, null value). The getter then
        /// falls back to the first pair enumerated from a freshly built PDFCompareTypesCollection,
        /// so reads never return the empty pair.
        /// </summary>
        public KeyValuePair<EPDFCompare, string> SelectedComparisionType
        {
            get
            {
                if (_selectedComparisionType.Equals(default(KeyValuePair<EPDFCompare, string>)))
                {
                    _selectedComparisionType = PDFCompareTypesCollection.FirstOrDefault();
                }
                return _selectedComparisionType;
            }
            set
            {
                _selectedComparisionType = value;
                OnPropertyChanged(() => SelectedComparisionType);
            }
        }

        private ObservableCollection<IRule> _rulesCollection;
        /// <summary>
        /// Returns the list of rules collection 
        /// </summary>
        public ObservableCollection<IRule> RulesCollection
        {
            get
            {
                if (_rulesCollection == null)
                {
                    _rulesCollection = new ObservableCollection<IRule>();
                }
                return _rulesCollection;
            }
            set
            {
                _rulesCollection = value;
                OnPropertyChanged(() => RulesCollection);
            }
        }

        private PdfRuleModel _newRule;
        /// <summary>
        /// Returns the New Rule 
        /// </summary>
        public PdfRuleModel NewRule
        {
            get
            {
                if (_newRule == null)
                {
                    _newRule = new PdfRuleModel();
                }
                return _newRule;
            }
            set
            {
                _newRule = value;
                OnPropertyChanged("NewRule");
            }
        }

        /// <summary>
        /// After validation, NewRule is cloned through XML, so the saved rule is a separate object
        /// from the editor. The rule's Id then decides between adding the clone and copying its
        /// fields onto the existing rule with that Id.
        /// </summary>
        private void SaveRuleAction(string obj)
        {
            try
            {
                var isValid = ValidateInputs();
                if (isValid)
                {
                    // Serialize the object to a string
                    var serializedString = XmlHelper.Serialize(NewRule);
                    // Deserialize
                    PdfRuleModel rule = XmlHelper.Deserialize<PdfRuleModel>(serializedString);

                    // No listed rule has this Id, so the clone is added as a new rule. It gets a
                    // fresh 32-character hex Id (the GUID text with its four dashes removed), and
                    // that Id is written back to NewRule so a second save from the same editor
                    // updates the rule instead of adding a duplicate.
                    if (RulesCollection.Where(r => r.Id == rule.Id).Count() == 0)
                    {
                        List<PdfRuleModel> newRules = new List<PdfRuleModel>();
                        newRules.Add(rule);
                        rule.Id = Guid.NewGuid().ToString().Replace("-", string.Empty);
                        this.NewRule.Id = rule.Id;

                        // A COMPARE rule stores the selected comparison type as its enum name, for
                        // example "Text" or "Appearance", instead of any value typed by the user.
                        if (rule.Condition == RuleCondition.COMPARE)
                        {
                            rule.ConditionValue = this.SelectedComparisionType.Key.ToString();
                        }
                        RulesCollection.Add(rule);
                    }
                    else
                    {
                        // The existing instance is updated field by field instead of being
                        // replaced, so anything bound to that object sees the changes.
                        var _rule = RulesCollection.Where(r => r.Id == rule.Id).FirstOrDefault();
                        if (_rule != null)
                        {
                            var updateRule = _rule as PdfRuleModel;
                            updateRule.Name = rule.Name;
                            updateRule.Type = rule.Type;
                            updateRule.Condition = rule.Condition;

                            if (rule.Condition == RuleCondition.COMPARE)
                            {
                                updateRule.ConditionValue = this.SelectedComparisionType.Key.ToString();
                            }
                            else
                            {
                                updateRule.ConditionValue = rule.ConditionValue;
                            }
                            updateRule.PageNumber = rule.PageNumber;
                            updateRule.StartIndex = rule.StartIndex;
                            updateRule.EndIndex = rule.EndIndex;                                             
                            updateRule.SelectionText = rule.SelectionText;
                            // The rule's definition may have changed, so any earlier pass or fail
                            // result is reset to NotStarted.
                            updateRule.RunStatus = ArchitectedInterfaces.RunStatus.NotStarted;
                            List<PdfRuleModel> newRules = new List<PdfRuleModel>();
                            newRules.Add(updateRule);
                        }
                    }
                    // The job's rule list is rebuilt from RulesCollection so its content and order
                    // match the screen before the save event is raised.
                    this.CurrentJob.MetaDataRules.Clear();
                    foreach (var rl in RulesCollection)
                    {
                        this.CurrentJob.MetaDataRules.Add(rl);
                    }
                    this.OnPropertyChanged(() => RulesCollection);
                    // The save event carries the step's text and the test case Id, so both
                    // CurrentStep_Mapping and Testcase must be loaded at this point.
                    EventsHandler.RaiseOnFTTestCaseSave(this.TestPlan, new CommonEventArgs() { Name = this.CurrentStep_Mapping.Text, Plan = this.Testcase.Id });                    
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one inside validation, is only logged. Nothing is added
                // and no message is shown to the user.
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Validate Rule before Save
        /// </summary>
        /// <returns>returns true if rule is fine else returns false</returns>
        private bool ValidateInputs()
        {
            bool isValid = true;
            StringBuilder builder = new StringBuilder("");
            if (string.IsNullOrEmpty(this.NewRule.Name.Trim()))
            {
                isValid = false;
                builder.AppendLine("Invalid Rule Name.");
            }
            // COMPARE rules skip the value check because SaveRuleAction takes their value from
            // SelectedComparisionType.
            if (this.NewRule.Condition != RuleCondition.COMPARE)
            {
                if (string.IsNullOrEmpty(this.NewRule.ConditionValue.Trim()))
                {
                    isValid = false;
                    builder.AppendLine("Invalid Rule Value.");
                }
            }
            if (isValid == false)
            {
                // The alert is sent through the application dispatcher, so it is raised on the UI
                // dispatcher and not on the calling thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = builder.ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            return isValid;
        }

        private DelegateCommand<string> _navigationCommand;
        /// <summary>
        /// Like the other commands below, this is created on first read and reused after that. It
        /// routes to NavigationAction with the view's "Back" or "Next" string.
        /// </summary>
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand<string>(NavigationAction);
                }
                return _navigationCommand;
            }
        }

        private DelegateCommand _closeCommand;
        /// <summary>
        /// Routes to CloseAction.
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseAction);
                }
                return _closeCommand;
            }
        }

        private DelegateCommand<object> _testRuleCommand;

        /// <summary>
        /// Routes to TestRuleAction, which checks one rule against the document already shown
        /// without fetching new output.
        /// </summary>
        public DelegateCommand<object> TestRuleCommand
        {
            get
            {
                if (_testRuleCommand == null)
                {
                    _testRuleCommand = new DelegateCommand<object>(TestRuleAction);
                }
                return _testRuleCommand;
            }
        }

        private bool _readOnly;
        /// <summary>
        /// Only OnViewModelLoaded sets this, from the DesignMode step parameter. Views cannot
        /// change it.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            private set
            {
                _readOnly = value;
                OnPropertyChanged(() => ReadOnly);
            }
        }


        private DelegateCommand<object> _benchmarkDataCommand;

        /// <summary>
        /// Routes to BenchmarkDataAction, which regenerates the job's benchmark PDF.
        /// </summary>
        public DelegateCommand<object> BenchmarkDataCommand
        {
            get
            {
                if (_benchmarkDataCommand == null)
                {
                    _benchmarkDataCommand = new DelegateCommand<object>(BenchmarkDataAction);
                }
                return _benchmarkDataCommand;
            }
        }

        private DelegateCommand<object> _clearDataCommand;

        /// <summary>
        /// Puts the untouched copy back on screen, which discards any selection made on the shown
        /// document. After the swap, both properties point to the same source, so a second clear
        /// restores nothing new until LoadPDFDocument runs again.
        /// </summary>
        public void ClearDataAction()
        {
            try
            {
                if (this.Temp_PDFDocument != null)
                {
                    this.PDFDocument = this.Temp_PDFDocument;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private DelegateCommand<object> _runRulesCommand;

        /// <summary>
        /// Routes to AssertRulesAction. Passing one PdfRuleModel runs only that rule; any other
        /// non-null argument runs every rule in RulesCollection.
        /// </summary>
        public DelegateCommand<object> RunRulesCommand
        {
            get
            {
                if (_runRulesCommand == null)
                {
                    _runRulesCommand = new DelegateCommand<object>(AssertRulesAction);
                }
                return _runRulesCommand;
            }
        }

        private DelegateCommand<object> _viewRuleDifferencesCommand;

        /// <summary>
        /// Routes to ViewPDFDifferences.
        /// </summary>
        public DelegateCommand<object> ViewRuleDifferencesCommand
        {
            get
            {
                if (_viewRuleDifferencesCommand == null)
                {
                    _viewRuleDifferencesCommand = new DelegateCommand<object>(ViewPDFDifferences);
                }
                return _viewRuleDifferencesCommand;
            }
        }


        private DelegateCommand<string> _saveRuleCommand;
        /// <summary>
        /// Routes to SaveRuleAction.
        /// </summary>
        public DelegateCommand<string> SaveRuleCommand
        {
            get
            {
                if (_saveRuleCommand == null)
                {
                    _saveRuleCommand = new DelegateCommand<string>(SaveRuleAction);
                }
                return _saveRuleCommand;
            }
        }

        private DelegateCommand<object> _editRuleCommand;
        /// <summary>
        /// Routes to EditRuleAction.
        /// </summary>
        public DelegateCommand<object> EditRuleCommand
        {
            get
            {
                if (_editRuleCommand == null)
                {
                    _editRuleCommand = new DelegateCommand<object>(EditRuleAction);
                }
                return _editRuleCommand;
            }
        }
        /// <summary>
        /// Loads a listed PDF rule into the editor as a JSON round-trip copy, so edits do not touch
        /// the listed rule until it is saved. The Id is copied across, so saving updates that rule.
        /// Rules of other types are ignored.
        /// </summary>
        private void EditRuleAction(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var rule = obj as PdfRuleModel;
                    if (rule.Type == FunctionalRuleType.Pdf)
                    {
                        Object jsonRule = JsonConvert.SerializeObject(rule);
                        this.NewRule = JsonConvert.DeserializeObject<PdfRuleModel>(jsonRule.ToString());
                        if (this.NewRule.Condition == RuleCondition.COMPARE)
                        {
                            if (!string.IsNullOrEmpty(this.NewRule.ConditionValue))
                            {
                                // The stored name is parsed ignoring case, so "text" maps to
                                // EPDFCompare.Text.
                                var comparisionType = EPDFCompare.Appearance;
                                Enum.TryParse(this.NewRule.ConditionValue, true, out comparisionType);
                                // Where never yields null, so the check below always passes. If no
                                // entry has the parsed key, First throws, the catch logs it, and
                                // the previous selection stays in place.
                                var selectedType = this.PDFCompareTypesCollection.Where(v => v.Key == comparisionType);

                                if (selectedType != null)
                                {
                                    this.SelectedComparisionType = selectedType.First();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private DelegateCommand<object> _removeRuleCommand;
        public DelegateCommand<object> RemoveRuleCommand
        {
            get
            {
                if (_removeRuleCommand == null)
                {
                    _removeRuleCommand = new DelegateCommand<object>(RemoveRuleAction);
                }
                return _removeRuleCommand;
            }
        }
        /// <summary>
        /// Removes the rule from both RulesCollection and the job's list only after the user
        /// confirms, then raises the same save event that SaveRuleAction raises. The answer is
        /// logged at debug level either way.
        /// </summary>
        private void RemoveRuleAction(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }

                var rule = obj as PdfRuleModel;
                var IsConfirmed = RadWindowConfirmation.Confirm("Do you want to remove the rule completely ?");
                Logger4Net.Write(LogLevel.Debug, string.Format("Do you want to remove the rule completely ? {0}", IsConfirmed.ToString()));

                if (IsConfirmed == true)
                {
                    RulesCollection.Remove(rule);
                    this.CurrentJob.MetaDataRules.Remove(rule);
                    Selvivik.Common.Events.EventsHandler.RaiseOnFTTestCaseSave(this.TestPlan, new Selvivik.Common.Events.CommonEventArgs() { Name = this.CurrentStep_Mapping.Text, Plan = this.Testcase.Id });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion

        /// <summary>
        /// The subscriptions made in InitializeData are on static events, so they keep this
        /// instance reachable until UnInitializeData removes them.
        /// </summary>
        public PdfRulesViewModel(CommandDescriptors commandDescriptors)
        {
            this.commandDescriptors = commandDescriptors;
            this.InitializeData();
        }


        private void InitializeData()
        {
            Selvivik.Common.Events.EventsHandler.OnChanged += this.EventsHandler_OnChanged;
            Selvivik.Common.Events.EventsHandler.OnTPClosed += this.EventsHandler_OnTPClosed;
            Selvivik.Common.Events.EventsHandler.OnDCSave += this.EventsHandler_OnDCSave;
            Selvivik.Common.Events.EventsHandler.OnParametersSave += EventsHandler_OnParametersSave;
            if (this._ruleCommandsList == null)
            {
                // Every value of RuleCondition becomes an entry, so a value added to the enum
                // appears in the list with no change here.
                List<RuleCondition> allcommands = Enum.GetValues(typeof(RuleCondition)).Cast<RuleCondition>().ToList();
                this._ruleCommandsList = new ObservableCollection<RuleCondition>(allcommands);
                this.OnPropertyChanged(() => RuleCommandsList);
            }
        }

        /// <summary>
        /// Removes the global event subscriptions made in InitializeData.
        /// </summary>
        private void UnInitializeData()
        {
            // These must mirror the four subscriptions in InitializeData exactly. Any handler left
            // attached would keep the disposed view model alive and still be called.
            Selvivik.Common.Events.EventsHandler.OnChanged -= this.EventsHandler_OnChanged;
            Selvivik.Common.Events.EventsHandler.OnDCSave -= this.EventsHandler_OnDCSave;
            Selvivik.Common.Events.EventsHandler.OnTPClosed -= this.EventsHandler_OnTPClosed;
            Selvivik.Common.Events.EventsHandler.OnParametersSave -= EventsHandler_OnParametersSave;
        }

        /// <summary>
        /// Every path, including the early returns for a missing or different plan name, reaches
        /// the finally block. So any OnChanged event ends with the busy indicator cleared.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (e.TypeId == Selvivik.Common.Events.EventArgType.Execution)
                {
                    if (string.IsNullOrEmpty(e.Name))
                    {
                        return;
                    }
                    else if (!this.TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                }
                else
                {
                    this.BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }
        }

        private async void EventsHandler_OnDCSave(object sender, CommonEventArgs e)
        {
            var senderTestPlanId = ((TestPlan)sender).Id;
            var currentTestPlanId = this.TestPlan.Id;
        }

        /// <summary>
        /// Acts only when the closed plan has this view model's plan Id and the selected tab shows
        /// a plan of the same name. Close starts as true and is turned false only when there is
        /// unsaved data.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                var testPlan = (TestPlan)e.Data;
                var selectedTab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (testPlan.Id == this.TestPlan.Id && selectedTab != null && selectedTab.TestPlan.Name == this.TestPlan.Name)
                {
                    e.Close = true;
                    if (this.TestPlan.Has_UnsavedData)
                    {
                        // On a normal close, the user is asked to confirm. The dialog's Closed
                        // callback writes both Close and Has_UnsavedData from the answer. The
                        // check below reads Close as it stands when Confirm returns.
                        if (!e.isApplicationClose)
                        {
                            DialogParameters parameters = new DialogParameters();
                            parameters.Owner = Application.Current.MainWindow;
                            parameters.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                            parameters.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
                            parameters.Closed = (s, args) =>
                            {
                                if (args.DialogResult == true)
                                {
                                    e.Close = true;
                                    this.TestPlan.Has_UnsavedData = false;
                                }
                                else
                                {
                                    e.Close = false;
                                    this.TestPlan.Has_UnsavedData = true;
                                }
                            };
                            RadWindow.Confirm(parameters);
                        }
                        else
                        {
                            // On application close, no dialog is shown. Instead the close is
                            // refused and HasUnsavedData is flagged on the event arguments, so the
                            // caller can decide what to do.
                            this.TestPlan.Has_UnsavedData = true;
                            e.Close = false;
                            e.HasUnsavedData = true;
                        }
                    }

                    // The order matters: the current token is cancelled first, the global handlers
                    // are detached so no further event reaches this object, and then owned members
                    // are disposed.
                    if (e.Close == true)
                    {
                        this.TaskCanceller.Cancel();
                        this.UnInitializeData();
                        this.Dispose();
                    }
                }
            }
        }

        private void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
        }


        /// <summary>
        /// Whether or not the server check returns early, the finally block runs with clearAndSave
        /// still true, so the busy indicator is always cleared.
        /// </summary>
        private async void CloseAction()
        {
            var clearAndSave = true;
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (clearAndSave)
                {
                    this.BusyModel.SetBusyIndicator(false);
                }
            }
        }

        /// <summary>
        /// Public entry point that does the same as Dispose.
        /// </summary>
        public void DisposeViewModel()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag guards only this class's members, which are disposed only on the explicit
        /// disposing path. The base class's Dispose is called on every call.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.DataCompareModel.Dispose();
                    this.CurrentStep_Mapping.Dispose();
                }
            }
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads all of the screen's state from the step's Parameters bag. If the step or its
        /// Parameters are null, this returns with the "Loading ..." indicator still set and nothing
        /// loaded.
        /// </summary>
        public void OnViewModelLoaded()
        {
            ConfigurationHelper.SetCultureSettings();
            this.BusyModel.SetBusyIndicator(true, "Loading ...");
            if (this.CurrentStep_Mapping == null || this.CurrentStep_Mapping.Parameters == null)
            {
                return;
            }

            // The as cast stores null when the parameter is missing or of another type, and the
            // lazy TestPlan getter then creates an empty plan on the next read.
            this.TestPlan = this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            this.Testcase = (ITestCaseModel)this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestCase);

            try
            {
                // If settings already exist in the step, they are parsed from their string form.
                // Otherwise the current Settings object is stored in the step so later steps find
                // it. A parsing error is logged and loading continues.
                if (this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                {
                    this.Settings.LoadSettings(this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                }
                else
                {
                    this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, this.Settings);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            this.TaskCanceller = new CancellationTokenSource();
            this.BIConnection = this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel;
            this.DataCompareModel = this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
            // A direct cast: a value of another type throws here outside any try block, while a
            // missing value gives null and skips the document and rule loading below.
            this.CurrentJob = (PDFJob)this.CurrentStep_Mapping.Parameters.GetParameterValue("Job");
            // The document and rules are loaded only when the job has benchmark bytes. A job
            // without Data leaves RulesCollection and the documents as they were.
            if (this.CurrentJob != null && CurrentJob.Data != null)
            {
                if (this.CurrentJob.MetaDataRules != null)
                {
                    var rules = new ObservableCollection<IRule>();
                    foreach (var metaRule in this.CurrentJob.MetaDataRules)
                    {
                        // A stored rule that is not a PdfRuleModel becomes a null entry in the new
                        // collection.
                        rules.Add(metaRule as PdfRuleModel);
                    }
                    this.RulesCollection = rules;
                }
                this.LoadPDFDocument(this.CurrentJob.Data);
            }

            // When DesignMode is present it is unboxed as a DesignViewMode, and only the ReadOnly
            // mode makes the screen read-only.
            var designMode = this.CurrentStep_Mapping.Parameters.GetParameterValue("DesignMode");
            if (designMode != null)
            {
                var designViewMode = (Selvivik.ArchitectedInterfaces.DesignViewMode)designMode;
                ReadOnly = designViewMode == Selvivik.ArchitectedInterfaces.DesignViewMode.ReadOnly ? true : false;
            }
            this.BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Checks a single rule against the document already on screen. It highlights the rule's
        /// range, reads the selected text, and passes it to rule.Evaluate. The work runs on a pool
        /// thread, and each document or UI step is sent through the dispatcher.
        /// </summary>
        private async void TestRuleAction(object obj)
        {
            try
            {
                this.BusyModel.SetBusyIndicator(true, "Asserting...");
                if (obj != null)
                {
                    await Task.Run(() =>
                    {
                        var rule = obj as PdfRuleModel;
                        var targetSelection = string.Empty;
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            rule.IsRunning.SetBusyIndicator(true);
                            // A page past the end fails the rule at once. For example, PageNumber
                            // 5 on a 3-page document sets Failed, targetSelection stays empty, and
                            // the empty check below sets Failed again before the rule's busy flag
                            // is cleared.
                            if (rule.PageNumber > this.PDFDocument.Document.Pages.Count)
                            {
                                rule.RunStatus = ArchitectedInterfaces.RunStatus.Failed;
                                rule.IsRunning.SetBusyIndicator(false);
                                return;
                            }
                            this.HighlightSelection(rule);
                            targetSelection = this.PDFDocument.Document.Selection.GetSelectedText();
                            rule.TargetSelectionText = targetSelection;
                        });

                        // Empty text, from a bad page, a failed highlight or a range that covers
                        // no text, is treated as a failure without calling Evaluate.
                        if (string.IsNullOrEmpty(targetSelection))
                        {
                            rule.RunStatus = ArchitectedInterfaces.RunStatus.Failed;
                        }
                        else
                        {
                            rule.Evaluate(targetSelection);
                        }

                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            rule.IsRunning.SetBusyIndicator(false);
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Selects the text between StartIndex and EndIndex on the rule's page of the shown
        /// document. For example, PageNumber 2, StartIndex 10 and EndIndex 25 select positions 10
        /// to 25 on Pages[1]. TestRuleAction then reads that selection as the rule's target text.
        /// </summary>
        public void HighlightSelection(PdfRuleModel pdfRule)
        {
            try
            {
                // PageNumber is one-based and the page indexer is zero-based; a page of 0 or below
                // throws, is logged and clears the selection, so no earlier text is read.
                var startPosition = new TextPosition(this.PDFDocument.Document.Pages[pdfRule.PageNumber - 1], pdfRule.StartIndex);
                var endPosition = new TextPosition(this.PDFDocument.Document.Pages[pdfRule.PageNumber - 1], pdfRule.EndIndex);

                if (this.SetCurrentPageOnPdf != null && !GlobalSharedData.Instance.IsServer)
                {
                    this.SetCurrentPageOnPdf(null, new CommonEventArgs() { Data = pdfRule.PageNumber });
                }
                this.PDFDocument.Document.Selection.SetSelection(startPosition, endPosition);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                if (this.PDFDocument != null && this.PDFDocument.Document != null)
                {
                    this.PDFDocument.Document.Selection.Clear();
                }
            }
        }

        /// <summary>
        /// The benchmark work runs on a pool thread. Message is cleared first so an earlier RunLog
        /// does not remain, and the busy indicator is cleared in finally even if the work throws.
        /// </summary>
        private async void BenchmarkDataAction(object obj)
        {
            try
            {
                this.BusyModel.SetBusyIndicator(true, "Benchmark Started...");
                this.Message = string.Empty;
                await Task.Run(this.BenchmarkDataActionAsync);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Benchmarks the job for the test case found in the step's "TestCase" parameter. When the
        /// job has a parent task, the selected filter string is passed first as the job's
        /// Parameters.
        /// </summary>
        private async Task BenchmarkDataActionAsync()
        {
            var functionalTC = (FunctionalTestCaseModel)this.CurrentStep_Mapping.Parameters.GetParameterValue("TestCase");
            if (this.CurrentJob.ParentTask != null)
            {
                var f = GetFiltersToSet();
                this.CurrentJob.Parameters = f;
            }
            await this.CurrentJob.Benchmark(functionalTC);
            // On Failed or Error, the job's RunLog is shown in Message, and the old document and
            // rules are kept.
            if (this.CurrentJob.Status == ArchitectedInterfaces.RunStatus.Failed || this.CurrentJob.Status == ArchitectedInterfaces.RunStatus.Error)
            {
                this.Message = this.CurrentJob.RunLog;
                return;
            }

            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                this.LoadPDFDocument(this.CurrentJob.Data);
            });

            // Rules are rebuilt from the job's metadata only when the screen has none yet, so
            // rules the user already has are not overwritten by a benchmark.
            if (this.RulesCollection.Count == 0 && this.CurrentJob.MetaDataRules != null)
            {
                var rules = new ObservableCollection<IRule>();

                // Populating Result from JSON/XML
                foreach (var metaRule in this.CurrentJob.MetaDataRules)
                {
                    rules.Add(metaRule as PdfRuleModel);
                }
                this.RulesCollection = rules;
            }
        }

        /// <summary>
        /// Builds "Name=value" pairs from the first selected Parameter job, joined by "&amp;&amp;",
        /// with the trailing ampersands trimmed. For example, two selected parameters Size=10 and
        /// Mode=Full give "Size=10&amp;&amp;Mode=Full". With no such job, it returns an empty
        /// string.
        /// </summary>
        private string GetParametersToSet()
        {
            var strBuilder = new StringBuilder("");
            List<JobBase> settableJobs = (List<JobBase>)this.CurrentJob.ParentTask.GetSettableJobs();

            var parametrJob = settableJobs.Where(j => j.Type == DataOption.Parameter && j.IsSelected).FirstOrDefault();
            if (parametrJob != null && parametrJob.Data != null && parametrJob.Data.Length > 0)
            {
                var paraValues = Encoding.UTF8.GetString(parametrJob.Data);
                var parameterValues = JsonConvert.DeserializeObject<List<TableauParameter>>(paraValues.ToString());
                var selectedValues = parameterValues.Where(f => f.Selected).ToList();
                foreach (var prop in selectedValues)
                {
                    strBuilder.Append(string.Format("{0}={1}&&", prop.Name, prop.CurrentValue.formattedValue));
                }
            }
            return strBuilder.ToString().TrimEnd('&');
        }

        /// <summary>
        /// Builds the same "&amp;&amp;"-joined shape from the first selected Filter job, using each
        /// selected filter's GetValues text. For example, "Region=East&amp;&amp;Team=A". The custom
        /// converter is needed to deserialize the filter value list.
        /// </summary>
        private string GetFiltersToSet()
        {
            var strBuilder = new StringBuilder("");
            List<JobBase> settableJobs = (List<JobBase>)this.CurrentJob.ParentTask.GetSettableJobs();
            var parametrJob = settableJobs.Where(j => j.Type == DataOption.Filter && j.IsSelected).FirstOrDefault();
            if (parametrJob != null && parametrJob.Data != null && parametrJob.Data.Length > 0)
            {
                var paraValues = Encoding.UTF8.GetString(parametrJob.Data);
                var filterValues = JsonConvert.DeserializeObject<List<TableauFilter>>(paraValues.ToString(), new FilterValueConverter());
                var filtersList = filterValues.Where(f=> f.Selected).ToList();                
                foreach (var filterValue in filtersList)
                {                    
                    strBuilder.AppendFormat("{0}={1}&&", filterValue.Name, filterValue.GetValues());

                    // Remove unselected filter values
                    filterValue.FilterValues = new ObservableCollection<IFilterValue>(filterValue.FilterValues.Where(f=> f.Selected).ToList());
                }
            }
            return strBuilder.ToString().TrimEnd('&');
        }

        /// <summary>
        /// Collects the report's filters and parameters into a "&amp;Name=value" string for the
        /// run. The source is either the parent GetReport task's selected jobs or, when the parent
        /// is a test case, the highest-ranked GetReport task placed before it. pdfFilters is
        /// overwritten only when at least one job is found; otherwise the caller's value is kept.
        /// </summary>
        private void IncludeSetFilters(ref string pdfFilters)
        {
            var nonPdfJobs = new ObservableCollection<JobBase>();
            //Include Filters/Parameters from preceeding GetTask/Generate Report
            if (this.CurrentJob.ParentTask.Type == FunctionalTaskType.GetReport)
            {
                var getReportTask = this.CurrentJob.ParentTask as GetTaskModel;
                nonPdfJobs = new ObservableCollection<JobBase>(getReportTask.SetJobsCollection.Where(j => j.IsSelected));
            }
            else if (this.CurrentJob.ParentTask.Type == FunctionalTaskType.TestCase)
            {
                try
                {
                    var functionalTC = this.Testcase as FunctionalTestCaseModel;
                    // Only GetReport tasks ranked below the job's parent task are considered. Any
                    // exception in this branch is swallowed, which leaves nonPdfJobs empty.
                    var getReportTasksList = functionalTC.SelectedTasksCollection.Where(p => p.Rank < this.CurrentJob.ParentTask.Rank && p.Type.Equals(FunctionalTaskType.GetReport));
                    if (getReportTasksList != null && getReportTasksList.Count() > 0)
                    {
                        //Get the latest ranked taskmodel.
                        int rank = getReportTasksList.Max(p => p.Rank);
                        // The query is repeated with the maximum rank to pick that task. If
                        // several share the rank, the first in collection order wins.
                        var taskModel = functionalTC.SelectedTasksCollection.Where(p => p.Rank < this.CurrentJob.ParentTask.Rank && p.Type.Equals(FunctionalTaskType.GetReport) && p.Rank.Equals(rank)).FirstOrDefault();
                        if (taskModel != null)
                        {
                            var resTaskModel = taskModel as GetTaskModel;
                            // This task's jobs are used only when it has at least one selected
                            // Filter job. Otherwise nothing is included, even if it has selected
                            // Parameter jobs.
                            if (resTaskModel.SetJobsCollection.Where(j => j.Type == DataOption.Filter && j.IsSelected).Count() > 0)
                            {
                                nonPdfJobs = new ObservableCollection<JobBase>(resTaskModel.SetJobsCollection.Where(j => j.IsSelected));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //Nothing to do.
                }
            }

            if (nonPdfJobs != null && nonPdfJobs.Count() > 0)
            {
                StringBuilder pdfParameters = new StringBuilder("");
                foreach (var nonPdfJob in nonPdfJobs)
                {
                    if (nonPdfJob != null && nonPdfJob.Data != null && nonPdfJob.Data.Length > 0)
                    {
                        var nonPdfJobval = Encoding.UTF8.GetString(nonPdfJob.Data);
                        if (nonPdfJob.Type == DataOption.Filter)
                        {
                            var filterValues = JsonConvert.DeserializeObject<List<TableauFilter>>(nonPdfJobval.ToString(), new FilterValueConverter());
                            var filtersList = filterValues.Where(f => f.Selected).ToList();
                            foreach (var filterValue in filtersList)
                            {
                                // Only categorical filters are sent, and those whose lower-cased
                                // name starts with "action (" or "action(" are skipped.
                                if (filterValue.Type == "categorical" && !(filterValue.Name.ToLower().StartsWith("action (")|| filterValue.Name.ToLower().StartsWith("action(")))
                                {
                                    pdfParameters.Append(string.Format("&{0}={1}", filterValue.Name, filterValue.GetValues()));
                                }
                            }
                        }
                        else if (nonPdfJob.Type == DataOption.Parameter)
                        {
                            //Get Parameter Tasks
                            var parameterValues = JsonConvert.DeserializeObject<List<TableauParameter>>(nonPdfJobval.ToString());
                            foreach (var parameterValue in parameterValues.Where(f => f.Selected).ToList())
                            {
                                // Parameters with no current value, or an empty one, are left out.
                                if (parameterValue.CurrentValue != null && !string.IsNullOrEmpty(parameterValue.CurrentValue.value.ToString()))
                                {
                                    pdfParameters.Append(string.Format("&{0}={1}", parameterValue.Name, parameterValue.CurrentValue.value.ToString()));
                                }
                            }
                        }
                    }
                }
                // Each pair starts with "&", and only trailing ampersands are trimmed. For
                // example, a filter Region=East and a parameter Size=10 give
                // "&Region=East&Size=10", keeping the leading "&".
                pdfFilters = pdfParameters.ToString().TrimEnd('&');
            }

        }

        /// <summary>
        /// The run needs benchmark bytes on the job. Without them, an alert is shown and the method
        /// returns before the busy indicator is set.
        /// </summary>
        private async void AssertRulesAction(object obj)
        {
            try
            {
                //Validation before RUN
                if (this.CurrentJob == null || this.CurrentJob.Data == null)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }

                this.BusyModel.SetBusyIndicator(true, "Loading...");

                await Task.Run(() => this.AssertRulesActionAsync(obj));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Selects what to run: the given PdfRuleModel alone, or every listed rule for any other
        /// non-null argument. A null argument leaves the list empty and produces the "No Rules"
        /// alert.
        /// </summary>
        private async Task AssertRulesActionAsync(object obj)
        {
            // Add Rule/Rules to be asserted
            var assertList = new List<IRule>();
            if (obj != null)
            {
                if (obj is PdfRuleModel)
                {
                    var rule = obj as PdfRuleModel;
                    assertList.Add(rule);
                }
                else
                {
                    assertList.AddRange(this.RulesCollection.ToList());
                }
            }

            try
            {
                if (assertList.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "No Rules to Assert. Please create rules.".ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    this.BusyModel.SetBusyIndicator(false, "Loading...");
                    return;
                }

                var functionalTC = this.Testcase as FunctionalTestCaseModel;

                // Finds the registered user whose namespace matches the test case's connection. If
                // none matches, the dereference below throws and the catch logs it.
                var registeredUser = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping).Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                // When the session check returns false, nothing runs, and the caller's finally
                // block clears the busy indicator.
                if (await BIOperationsManager.Instance.CheckConnectionSession(registeredUser.BI_Type.softwareType, new List<BIModel>() { registeredUser }))
                {
                    // Include Filters from job tasks

                    var pdfFilters = string.Empty;
                    this.IncludeSetFilters(ref pdfFilters);

                    // The job's Parameters are overwritten with the collected filter string, which
                    // is empty when no report filters were found.
                    this.CurrentJob.Parameters = pdfFilters;

                    //Read PDF output for RUN
                    this.CurrentJob.RunData = await this.CurrentJob.GetData(this.Testcase);
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // The fresh output is fetched on the pool thread, but the rules are run
                        // through the dispatcher on a copy of the list.
                        this.CurrentJob.RunRules(assertList.ToList());
                    });
                    this.BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// For a COMPARE rule, writes the benchmark and run PDFs to files and shows their
        /// differences, either through diffpdf.exe or through comparepdfcmd and an in-app viewer.
        /// Afterwards the rule is loaded into the editor, but only if no early return happened
        /// first.
        /// </summary>
        private void ViewPDFDifferences(object obj)
        {
            if (obj != null)
            {
                var rule = obj as PdfRuleModel;
                if (rule.Condition == RuleCondition.COMPARE)
                {
                    #region Code for PDFCOMPARE Commandline 

                    // diffpdf.exe must exist even when configuration selects comparepdfcmd,
                    // because its absence skips both paths and only logs a warning.
                    string exePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                    if (File.Exists(exePath))
                    {
                        var benchmarkfile = this.CurrentJob.CreatePdfFile(this.CurrentJob.Data);
                        var targetfile = this.CurrentJob.CreatePdfFile(this.CurrentJob.RunData);
                        var errorMsg = string.Empty;
                        // If either PDF cannot be written, a warning is logged and the method
                        // returns without calling EditRuleAction.
                        if (string.IsNullOrEmpty(benchmarkfile))
                        {
                            errorMsg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                            Logger4Net.Write(LogLevel.Warn, errorMsg);
                            return;
                        }

                        if (string.IsNullOrEmpty(targetfile))
                        {
                            errorMsg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                            Logger4Net.Write(LogLevel.Warn, errorMsg);
                            return;
                        }

                        var diffAppearanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                        var diffTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();

                        var pdfCMDPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                        var pdfCMDexePath = Path.Combine(pdfCMDPath, "comparepdfcmd.exe");
                        var reportDir = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                        // Each view gets its own report folder named by a new GUID, so output from
                        // earlier comparisons is not mixed in.
                        var reoportWithKeyDir = Path.Combine(reportDir, Guid.NewGuid().ToString());
                        if (!Directory.Exists(reoportWithKeyDir))
                        {
                            Directory.CreateDirectory(reoportWithKeyDir);
                        }
                        // The mode comes from Settings.CompareType and not from the rule's
                        // ConditionValue. Exactly "Appearance" picks the appearance string;
                        // anything else picks the text string.
                        var comparetype = Settings.CompareType.Type == "Appearance" ? diffAppearanceString : diffTextString;

                        var useDiffPDF = false;
                        // A missing or unparsable "UseDiffPDF" value leaves the flag false, which
                        // selects comparepdfcmd.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useDiffPDF);
                        if (useDiffPDF)
                        {
                            if (File.Exists(exePath))
                            {
                                var args = string.Format("{0} \"{1}\" \"{2}\"", comparetype, benchmarkfile, targetfile);
                                var startInfo = new ProcessStartInfo(exePath, args);
                                // diffpdf is started and not waited on; nothing is shown inside
                                // the application.
                                System.Diagnostics.Process.Start(startInfo);
                            }
                        }
                        else
                        {
                            //Set opacity of PDF
                            string opacityVal = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                            double opacRate = Convert.ToDouble(opacityVal);

                            //Set DPI of Report
                            string dpiVal = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                            double dpiRate = Convert.ToDouble(dpiVal);

                            //Set Color of Report
                            string colorVal = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();

                            //Set Size of PDF images inflated on ComparePDF
                            string viewportSize = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                            // Produces, for example, "-c <mode>  -opacity  0.5 -dpi 150 -viewport
                            // <size> -color <color> -s "<report dir>" " followed by the quoted
                            // benchmark and target paths. The report folder receives the tool's
                            // output PDFs.
                            var args = string.Format("{0} \"{1}\" \"{2}\"", "-c " + comparetype + "  -opacity  " + opacRate + " -dpi " + dpiRate + " -viewport " + viewportSize + " -color " + colorVal +  " -s \"" + reoportWithKeyDir + "\" ", benchmarkfile, targetfile);
                            try
                            {
                                var startInfo = new ProcessStartInfo(pdfCMDexePath, args);
                                // A failure to start or run the tool is logged, and the folder is
                                // still searched for output.
                                var result = RunCommands.GetCommandOutputSimple(startInfo, true);

                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }

                            string destinationPath = reoportWithKeyDir;
                            DirectoryInfo destinationfileInfo = new DirectoryInfo(destinationPath);
                            var files = destinationfileInfo.GetFiles("*.pdf");
                            // The output PDFs are matched by the benchmark and target file names;
                            // the window opens only when both are found.
                            var reportFile = files.Where(r => r.Name.Contains(Path.GetFileName(benchmarkfile))).Select(r => r.FullName).FirstOrDefault();
                            var targetFile = files.Where(r => r.Name.Contains(Path.GetFileName(targetfile))).Select(r => r.FullName).FirstOrDefault();
                            if (reportFile != null && targetFile != null)
                            {

                                // ShowDialog keeps the window modal, so the editor load below
                                // happens only after the user closes it.
                                var diffPDFViwer = new DiffPDFViwer_zoom(reportFile, targetFile, this.Settings.CompareType.Type);
                                diffPDFViwer.Src_Path = benchmarkfile;
                                diffPDFViwer.Trg_Path = targetfile;

                                RadWindow diffPdfWindow = new RadWindow();
                                diffPDFViwer.Report_A = "Benchmark Result";
                                diffPDFViwer.Report_B = "Run Result";

                                diffPdfWindow.Header = "PDF Differences";
                                diffPdfWindow.Height = 700;
                                diffPdfWindow.Width = 1200;
                                diffPdfWindow.Owner = Application.Current.MainWindow;
                                diffPdfWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                diffPdfWindow.ResizeMode = ResizeMode.CanResize;
                                diffPdfWindow.Content = diffPDFViwer;

                                diffPdfWindow.ShowDialog();
                            }
                        }
                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Warn, "Diffpdf file is missing");
                    }

                    #endregion
                }

                this.EditRuleAction(obj);
            }
        }

        /// <summary>
        /// Stores the step's outgoing data and picks the target step name: "Back" goes to "PDF
        /// REPORT", and "Next" also passes RulesCollection and goes to "PDF RULESRUN". The match is
        /// exact and case-sensitive. Any other value, or null, still publishes the step with its
        /// NavigateToName unchanged.
        /// </summary>
        public void NavigationAction(object item)
        {
            ConfigurationHelper.SetCultureSettings();
            if (this.BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }

            try
            {
                this.BusyModel.SetBusyIndicator(true, "Navigating ...");
                if (item != null)
                {
                    if (item.ToString().Equals("Back"))
                    {
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompareModel);
                        this.CurrentStep_Mapping.NavigateToName = "PDF REPORT";
                    }
                    else if (item.ToString().Equals("Next"))
                    {
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompareModel);
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.RuleItem, this.RulesCollection);
                        this.CurrentStep_Mapping.NavigateToName = "PDF RULESRUN";
                    }
                }
                // Publishing the step item through the event aggregator is what triggers the
                // navigation. The finally block then clears the "Navigating ..." indicator.
                EventAggManager.Publish<ProgressBarItem>(this.CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
