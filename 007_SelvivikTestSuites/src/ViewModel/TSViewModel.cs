/*
 * Runs a six-step test suite wizard in which each step pairs a progress bar item with its own
 * view, and every step shares one parameter collection stamped with a key unique to this instance.
 * Changing CurrentStep, whether directly or through an aggregator request that carries the
 * matching key, hands the shared parameters to that step and shows its view. The view's source is
 * created on the first visit and refreshed on later ones. Before each view load the suite being
 * edited is put into the parameters, and the load and save methods move the suite, its rules,
 * tests and metadata objects between the model and the selected repository's database.
 */
#region Using Directives

using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestSuites.Data;
using Selvivik.TestSuites.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
#endregion

namespace Selvivik.TestSuites.ViewModel
{
  

    public class TSViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Properties
        /// <summary>
        /// Created on first read, so the constructor can stamp the unique key into it; it is
        /// replaced wholesale when an accepted step request carries its own parameters.
        /// </summary>
        private ParametersCollection _TSPrameters;

        public ParametersCollection TSPrameters
        {
            get { if (_TSPrameters == null) _TSPrameters = new ParametersCollection(); return _TSPrameters; }
            set { _TSPrameters = value; OnPropertyChanged(() => TSPrameters); }
        }

        /// <summary>
        /// Children of the first root in the shared tree; while the tree is empty, each read
        /// returns a new empty collection, so BIModel stays null and is looked up again on its next
        /// read.
        /// </summary>
        public BIModelCollection BICollection { get { if (TreeModelData.Instance.Collection.Count > 0) return TreeModelData.Instance.Collection.FirstOrDefault().Children; else return new BIModelCollection(); } }

        private TestSuite _Test_suite;

        public TestSuite Test_Suite
        {
            get { if (_Test_suite == null) {
                   
                        // The field is set before BIModel is read, because the BIModel getter
                        // assigns back into Test_Suite; reading it while the field was still null
                        // would keep creating suites without end.
                        _Test_suite =new TestSuite();
                    _Test_suite.BIModel = BIModel;
                    
                } return _Test_suite; }
            set { _Test_suite = value; OnPropertyChanged(() => Test_Suite); }
        }

        private BIModel _bIModel;
        public BIModel BIModel
        {
            get
            {
                // Defaults to the first model of BICollection and keeps the suite's model in step
                // with it.
                if (_bIModel == null)
                {
                    _bIModel = BICollection.FirstOrDefault();
                    Test_Suite.BIModel = _bIModel;
                }
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
                // The suite always follows the selected model; a null value is accepted but not
                // logged.
                Test_Suite.BIModel = value;
                if (value != null)
                    Logger4Net.Write(LogLevel.Info, value.Name + " selected.");

            }
        }

        #endregion
        #region Views


        private ObservableCollection<ProgressBarItem> _TSSteps;

        public ObservableCollection<ProgressBarItem> TSSteps
        {
            get
            {
                // Built once, in wizard order; the Text values are the names that navigation
                // requests match against NavigateToName.
                if (_TSSteps == null)
                {
                    _TSSteps = new ObservableCollection<ProgressBarItem>();

                    _TSSteps.Add(new ProgressBarItem() { Id = 1, Text = "Start", Progress = 20, TPType = TPType.TestSuite }
                );

                    _TSSteps.Add(new ProgressBarItem() { Id = 2, Text = "MetaDataContent", Progress = 40, TPType = TPType.TestSuite }
                );
                    
                    _TSSteps.Add(new ProgressBarItem() { Id = 3, Text = "MetaDataRules", Progress = 60, TPType = TPType.TestSuite }
                );

                    _TSSteps.Add(new ProgressBarItem() { Id = 4, Text = "MetaDataTests", Progress = 80, TPType = TPType.TestSuite }
                    );
                    _TSSteps.Add(new ProgressBarItem() { Id = 5, Text = "Results", Progress = 100, TPType = TPType.TestSuite }
                    );
                    _TSSteps.Add(new ProgressBarItem() { Id = 6, Text = "Dashboard", Progress = 100, TPType = TPType.TestSuite });
                    // Views pair with steps by position, so this array's order must match the
                    // order in which the steps were added.
                    UserControl[] views = { new ModifyTestSuite(), new MetadataContent(), new MetadataRules(), new MetadataTests(), new TestSuiteResults(), new TestSuiteDashboard() };
                    for (int i = 0; i < views.Length; i++)
                        _TSSteps[i].Control = views[i];
                }


                return _TSSteps;
            }

        }



        private ProgressBarItem _currentStep;

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        #endregion

        #region Constructor

        public TSViewModel()

        {
            CurrentStep = TSSteps.FirstOrDefault();

            // With the dashes stripped, a GUID becomes 32 hex digits; CurrentStepChangeRequest
            // ignores requests whose parameters carry a different key, so requests meant for other
            // instances are dropped.
            TSPrameters.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-", string.Empty));

            // The first CurrentStep assignment happened before HostViewModel_PropertyChanged was
            // attached, so without this call the Start view would never be loaded.
            OnCurrentStepChanged();
            PropertyChanged += HostViewModel_PropertyChanged;
            // Subscribes through the application-wide aggregator, so each instance receives every
            // ProgressBarItem request and filters them itself.
            EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);

        }


        #endregion

        #region Event Handler
        void HostViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
            {
                OnCurrentStepChanged();
            }
        }

        private void OnCurrentStepChanged()
        {
            if (CurrentStep != null)
            {
                CurrentStep.Parameters = TSPrameters;
                LoadStepView(CurrentStep);
            }
        }

        public void CurrentStepChangeRequest(ProgressBarItem item)
        {

            // Requests from other wizard types, or requests without parameters, are ignored.
            if (item.TPType == TPType.TestSuite && item.Parameters!=null)
            {
                var currentRunKey = TSPrameters.GetParameterStringValue(ConstantNames.UniqeKey);


                if (!currentRunKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey),StringComparison.InvariantCultureIgnoreCase))
                    return;

                // The parameters are adopted before navigating, so the step handler passes them to
                // the new step; they are adopted even when no step name matches.
                TSPrameters = item.Parameters;

                    // Steps are found by Text, case-insensitively: for example, NavigateToName
                    // "results" selects the Results step. An unknown name leaves the current step
                    // unchanged.
                    var currentStep = TSSteps.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                if (currentStep != null)
                    CurrentStep = currentStep;
            }
        }

        #endregion

        #region Dispose Method

        public void DisposeViewModel()
        {
            base.Dispose();
        }

        #endregion

        public void OnViewModelLoaded()
        {
            // Re-attaches the shared parameters to the current step without reloading its view.
            CurrentStep.Parameters = TSPrameters;
        }

        public void RefreshModelLoaded()
        {
           
        }

        #region Suite content

        /// <summary>
        /// Steps whose view source has already been created; membership decides between
        /// OnViewModelLoaded and RefreshModelLoaded.
        /// </summary>
        private readonly HashSet<ProgressBarItem> _loadedSteps = new HashSet<ProgressBarItem>();

        /// <summary>
        /// Shows a step's view with the suite in the shared parameters: the first time the view gets
        /// its own view model and loads it, later visits refresh it.
        /// </summary>
        private void LoadStepView(ProgressBarItem step)
        {
            IView view = step.Control as IView;
            // A step whose control does not implement IView is skipped and is not marked as
            // loaded.
            if (view == null)
                return;
            // Stored before every load so that the step's view model reads the current Test_Suite
            // object.
            TSPrameters.SetParameterValue(ConstantNames.TestPlan, Test_Suite);
            // Add returns true only on the first visit, which both marks the step and selects the
            // first-load path.
            bool first = _loadedSteps.Add(step);
            if (first)
                view.InitializeViewSource();
            view.SetCurrentStep(step);
            // Only failures in the view model's load or refresh are logged and swallowed; errors
            // from InitializeViewSource or SetCurrentStep reach the caller.
            try
            {
                if (first)
                    view.DataSource.OnViewModelLoaded();
                else
                    view.DataSource.RefreshModelLoaded();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private TestSuiteCollection _testSuite_Collection;

        /// <summary>
        /// The saved suites of the repository, to open one in its own tab.
        /// </summary>
        public TestSuiteCollection TestSuite_Collection
        {
            // Loaded once from the selected repository; assigning null, as SaveTestSuite does,
            // makes the next read query the database again.
            get { if (_testSuite_Collection == null) _testSuite_Collection = DBManager.LoadAllTestSuites(TreeModelData.Instance.SelectedRepository); return _testSuite_Collection; }
            set { _testSuite_Collection = value; OnPropertyChanged(() => TestSuite_Collection); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _openTestSuiteCommand;

        /// <summary>
        /// Opens the chosen saved suite in a tab of its own, as the work area opens a suite.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> OpenTestSuiteCommand
        {
            // Arguments other than a TestSuite, including null, do nothing; a suite is passed on
            // as the Plan of a new-wizard notification raised by this view model.
            get { return _openTestSuiteCommand ?? (_openTestSuiteCommand = new Selvivik.Common.Command.DelegateCommand<object>(suite => { if (suite is TestSuite) EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Plan = suite }); })); }
        }

        private Selvivik.Common.Command.DelegateCommand _saveCommand;

        public Selvivik.Common.Command.DelegateCommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new Selvivik.Common.Command.DelegateCommand(SaveTestSuite)); }
        }

        /// <summary>
        /// Reads a saved suite's objects: its rules (matched by id among the repository's rules), its
        /// tests (test plans) and its metadata content objects.
        /// </summary>
        public void LoadTestSuite()
        {
            // A suite with id 0 has no stored objects, and objects are read per model, so both
            // conditions are required.
            if (Test_Suite.Id == 0 || BIModel == null)
                return;
            TestSuiteObjectsCollection objects = DBHelper.LoadTestSuiteObjects(Test_Suite, BIModel);
            RuleItemCollection rules = DBManager.LoadAllRules(TreeModelData.Instance.SelectedRepository);
            RuleItemCollection suiteRules = new RuleItemCollection();
            foreach (TestSuiteObjects obj in objects.Where(o => o.Object_Type == BIModelType.Rules))
            {
                // Obj_ref holds the rule id as text, so a rule with Id 12 matches Obj_ref "12";
                // objects whose rule is no longer in the repository are skipped.
                RuleItem rule = rules.FirstOrDefault(r => r.Id.ToString() == obj.Obj_ref);
                if (rule == null)
                    continue;
                // The active flag stored on the suite object overrides the rule's own flag within
                // this suite.
                rule.Rule_Is_Active = obj.Active_flag;
                suiteRules.Add(rule);
            }
            Test_Suite.Ts_Rules_Collection = suiteRules;
            Test_Suite.Ts_Tests_collection = new TestSuiteObjectsCollection(objects.Where(o => o.Object_Type == BIModelType.TestPlan));
            Test_Suite.Ts_Obj_collection = objects;
            MetadataContentViewModel.LoadMetadataContent(Test_Suite);
        }

        /// <summary>
        /// Saves the suite (a new one gets its id) and its objects: the rules, the tests and the
        /// metadata content with the flags chosen; objects taken out of the suite are deleted.
        /// </summary>
        public void SaveTestSuite()
        {
            try
            {
                if (string.IsNullOrEmpty(Test_Suite.Name) || BIModel == null)
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV446").ToString(), Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                    return;
                }
                string user = TreeModelData.Instance.LoginCredentials.UserId.ToString();
                Test_Suite.TS_ModifiedDate = DateTime.Now;
                Test_Suite.Owner_updated = user;
                // Id 0 marks a suite that was never saved; only the create path records its
                // creator.
                if (Test_Suite.Id == 0)
                {
                    Test_Suite.Owner_Created = user;
                    DBManager.SaveTestSuite(Test_Suite, TreeModelData.Instance.SelectedRepository);
                }
                else
                    DBManager.UpdateTestSuite(Test_Suite, TreeModelData.Instance.SelectedRepository);
                // If saving did not give the suite an id, no objects are written, because each one
                // is tied to the suite through ts_Id.
                if (Test_Suite.Id == 0)
                    return;

                // Metadata flags are copied onto stored objects with the same ts_obj_Id before the
                // object list is built from them.
                foreach (TestSuiteMetadata content in Test_Suite.Ts_Metadata_Collection)
                    foreach (TestSuiteObjects obj in Test_Suite.Ts_Obj_collection.Where(o => o.ts_obj_Id == content.ts_obj_Id))
                        obj.Active_flag = content.Active_flag;
                // The new object set is built in order: metadata objects as they are, then one
                // object per suite rule, then the tests.
                List<TestSuiteObjects> objects = Test_Suite.Ts_Obj_collection.Where(o => o.Object_Type != BIModelType.Rules && o.Object_Type != BIModelType.TestPlan).ToList();
                // An existing rule object is reused so that it keeps its ts_obj_Id and is updated
                // rather than inserted again.
                foreach (RuleItem rule in Test_Suite.Ts_Rules_Collection)
                    objects.Add(Test_Suite.Ts_Obj_collection.FirstOrDefault(o => o.Object_Type == BIModelType.Rules && o.Obj_ref == rule.Id.ToString())
                        ?? new TestSuiteObjects { Obj_ref = rule.Id.ToString(), Name = rule.Name, Object_Type = BIModelType.Rules });
                // First cannot fail here, because the loop above added an object for each rule's
                // id.
                foreach (RuleItem rule in Test_Suite.Ts_Rules_Collection)
                    objects.First(o => o.Object_Type == BIModelType.Rules && o.Obj_ref == rule.Id.ToString()).Active_flag = rule.Rule_Is_Active;
                objects.AddRange(Test_Suite.Ts_Tests_collection);

                // Stored objects (nonzero ts_obj_Id) that are absent from the new set have been
                // taken out of the suite and are deleted.
                foreach (TestSuiteObjects obj in Test_Suite.Ts_Obj_collection.Where(o => o.ts_obj_Id != 0 && !objects.Contains(o)))
                    DBHelper.DropTestSuiteObjects(obj.ts_obj_Id, BIModel);
                foreach (TestSuiteObjects obj in objects)
                {
                    obj.ts_Id = Test_Suite.Id;
                    obj.ModifiedDate = DateTime.Now;
                    obj.Owner_updated = user;
                    // A ts_obj_Id of 0 means the object is not stored yet, so it is inserted with
                    // creation data; otherwise it is updated.
                    if (obj.ts_obj_Id == 0)
                    {
                        obj.CreatedDate = obj.ModifiedDate;
                        obj.Owner_Created = user;
                        DBHelper.SaveTestSuiteObjects(Test_Suite, BIModel, obj);
                    }
                    else
                        DBHelper.UpdateTestSuiteObjects(Test_Suite, BIModel, obj);
                }
                // Replaced so that the next save compares against what was just written.
                Test_Suite.Ts_Obj_collection = new TestSuiteObjectsCollection(objects);
                // Cleared so that the suite list reloads and shows this suite's new or changed
                // entry.
                TestSuite_Collection = null;
                Logger4Net.Write(LogLevel.Info, Test_Suite.Name + " saved.");
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown; writes completed before it are not
                // undone here.
                Logger4Net.WriteException(ex);
            }
        }

        #endregion
    }
}
