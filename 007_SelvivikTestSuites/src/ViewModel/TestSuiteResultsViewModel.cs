/*
 * Takes the suite from the wizard step, lists its stored runs and loads three detail sets for
 * whichever run is selected. Test_Suite is the shared state: OnViewModelLoaded sets it, and both
 * the SelectedRun setter and RunTestSuite do nothing without it. RunTestSuite saves a new run
 * first, then writes the active metadata, one result for each active rule and one history row for
 * each active test under that run's id. It then updates the run and reloads, so the new run shows
 * up.
 */
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestSuites.Data;
using System;
using System.Data;
using System.Linq;

namespace Selvivik.TestSuites.ViewModel
{
    /// <summary>
    /// Results step of the test suite wizard: runs the suite and shows its runs, and for the chosen
    /// run the metadata it covered, the rule results and the tests' results.
    /// </summary>
    public class TestSuiteResultsViewModel : SchedulerViewModelBase, IViewModel
    {
        private ProgressBarItem _currentStep;

        /// <summary>
        /// The wizard step this view shows; the host sets it with the run's shared parameters.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        private TestSuite _test_Suite;

        public TestSuite Test_Suite
        {
            get { return _test_Suite; }
            set { _test_Suite = value; OnPropertyChanged(() => Test_Suite); }
        }

        private TestSuiteRunCollection _runs;

        public TestSuiteRunCollection Runs
        {
            get { return _runs; }
            set { _runs = value; OnPropertyChanged(() => Runs); }
        }

        private TestSuiteRun _selectedRun;

        /// <summary>
        /// Choosing a run loads its details from the repository.
        /// </summary>
        public TestSuiteRun SelectedRun
        {
            get { return _selectedRun; }
            set
            {
                _selectedRun = value;
                OnPropertyChanged(() => SelectedRun);
                // The selection is stored and announced before this check, so clearing it or
                // having no suite keeps the previous run's details on screen.
                if (value == null || Test_Suite == null)
                    return;
                // Each set is a separate repository load keyed on the suite, its BIModel and the
                // chosen run.
                RunDetails = DBHelper.LoadTestSuiteRunDetails(Test_Suite, Test_Suite.BIModel, value);
                RuleResults = DBHelper.LoadTestSuiteRuleFailures(Test_Suite, Test_Suite.BIModel, value);
                TestsRuns = DBHelper.LoadTestSuiteTestsRuns(Test_Suite, Test_Suite.BIModel, value);
            }
        }

        private TestSuiteMetadataCollection _runDetails;

        public TestSuiteMetadataCollection RunDetails
        {
            get { return _runDetails; }
            set { _runDetails = value; OnPropertyChanged(() => RunDetails); }
        }

        private RuleFailuresCollection _ruleResults;

        public RuleFailuresCollection RuleResults
        {
            get { return _ruleResults; }
            set { _ruleResults = value; OnPropertyChanged(() => RuleResults); }
        }

        private TestSuiteRunHistoryCollection _testsRuns;

        public TestSuiteRunHistoryCollection TestsRuns
        {
            get { return _testsRuns; }
            set { _testsRuns = value; OnPropertyChanged(() => TestsRuns); }
        }

        private DelegateCommand _runCommand;

        public DelegateCommand RunCommand
        {
            // Built once, on first read, and reused afterwards.
            get { return _runCommand ?? (_runCommand = new DelegateCommand(RunTestSuite)); }
        }

        /// <summary>
        /// Loads the suite's runs, latest first, and shows the latest.
        /// </summary>
        public void OnViewModelLoaded()
        {
            // CurrentStep must be set before this runs. Test_Suite is replaced on every load, and
            // becomes null when the parameter is not a TestSuite.
            Test_Suite = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestSuite;
            // An Id of 0 or a missing BIModel is treated as an unsaved suite, so Runs keeps its
            // earlier value.
            if (Test_Suite == null || Test_Suite.Id == 0 || Test_Suite.BIModel == null)
                return;
            Runs = DBHelper.LoadTestSuiteRuns(Test_Suite, Test_Suite.BIModel);
            // An empty list gives null, which the SelectedRun setter skips, so no details load.
            SelectedRun = Runs.FirstOrDefault();
        }

        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        /// <summary>
        /// A run of the saved suite: the active metadata content is recorded with the run, each
        /// active rule's query runs on the repository that holds the metadata (a rule fails when its
        /// query returns rows or none, as its failure type says; a query that fails is an error), and
        /// each active test records the last run of its test plan.
        /// </summary>
        public void RunTestSuite()
        {
            TestSuite suite = Test_Suite;
            if (suite == null || suite.Id == 0 || suite.BIModel == null)
                return;
            try
            {
                BIModel model = suite.BIModel;
                // A single user id and timestamp are shared by the run, its metadata rows and its
                // rule results.
                string user = TreeModelData.Instance.LoginCredentials.UserId.ToString();
                DateTime now = DateTime.Now;
                // This one snapshot feeds both the counts and the saved rows. For example, three
                // active workbooks with 2, 4 and 1 views give New_WorkbookCount 3 and
                // New_ViewCount 7.
                var contents = suite.Ts_Metadata_Collection.Where(m => m.Active_flag).ToList();
                TestSuiteRun run = new TestSuiteRun
                {
                    TestSuite_Id = suite.Id, BIModel = model, CreatedDate = now, ModifiedDate = now, Owner_Created = user, Owner_updated = user,
                    New_WorkbookCount = contents.Count, New_ViewCount = contents.Sum(m => m.ViewCount),
                    New_DSCount = contents.Sum(m => m.DSCount), New_ColumnCount = contents.Sum(m => m.ColumnCount)
                };
                DBHelper.SaveTestSuiteRun(suite, model, run);
                // The save is expected to fill ts_run_id on this object; if it stays 0, nothing
                // else is written.
                if (run.ts_run_id == 0)
                    return;
                Logger4Net.Write(LogLevel.Info, suite.Name + " run " + run.ts_run_id + " started.");

                foreach (TestSuiteMetadata content in contents)
                {
                    content.ts_Id = suite.Id;
                    content.ts_run_id = run.ts_run_id;
                    // These assignments change the suite's own metadata items in memory, so
                    // afterwards they carry this run's id.
                    content.metadata_obj_Id = 0;
                    content.CreatedDate = now;
                    content.ModifiedDate = now;
                    DBHelper.SaveTestSuiteMetadata(suite, model, content);
                }

                foreach (RuleItem rule in suite.Ts_Rules_Collection.Where(r => r.Rule_Is_Active))
                {
                    // Matches the suite object whose reference is the rule id as text; with no
                    // match, ts_obj_id is 0.
                    TestSuiteObjects obj = suite.Ts_Obj_collection.FirstOrDefault(o => o.Object_Type == BIModelType.Rules && o.Obj_ref == rule.Id.ToString());
                    RuleFailures result = new RuleFailures
                    {
                        TestSuite_Id = suite.Id, ts_run_id = run.ts_run_id, ts_obj_id = obj == null ? 0 : obj.ts_obj_Id, Rule_Id = rule.Id.ToString(), BIModel = model,
                        CreatedDate = now, ModifiedDate = now, Owner_Created = user, Owner_updated = user
                    };
                    // The query runs against the globally selected repository, not against the
                    // suite's BIModel.
                    DataSet data = DBHelper.ExecuteTargetQuery(TreeModelData.Instance.SelectedRepository, rule.Rule_Query, rule.Name);
                    // A result with no tables counts as a failed query, so the rows are never
                    // checked.
                    if (data.Tables.Count == 0)
                    {
                        result.Status = TestSuiteStatus.Error;
                        result.Message = rule.Name + ": the rule's query failed.";
                    }
                    else
                    {
                        DataTable rows = data.Tables[0];
                        // With HasData, 2 rows give Fail and 0 rows give Pass; with any other
                        // failure type, 0 rows give Fail.
                        bool failed = rule.Rule_FailureType == RuleFailureType.HasData ? rows.Rows.Count > 0 : rows.Rows.Count == 0;
                        result.Status = failed ? TestSuiteStatus.Fail : TestSuiteStatus.Pass;
                        result.Message = rule.Name + ": " + rows.Rows.Count + " rows.";
                        // Rows are stored as XML whenever there are any, passing results included.
                        if (rows.Rows.Count > 0)
                            result.FailureXML = DBHelper.ConvertDatatableToXML(rows);
                    }
                    // Results are saved one at a time, so an exception partway through keeps the
                    // earlier ones and the run never gets its final update.
                    DBHelper.SaveRuleFailures(suite, model, result);
                }

                foreach (TestSuiteObjects test in suite.Ts_Tests_collection.Where(t => t.Active_flag))
                {
                    TestSuiteRunHistory history = new TestSuiteRunHistory { TestSuite_Id = suite.Id, ts_run_id = run.ts_run_id, TS_object = test };
                    int tpId;
                    // This call happens even when Obj_ref is not a number; in that case planRun is
                    // an empty history.
                    int tpRunId = DBHelper.GetTPRUNID(model, history);
                    TestSuiteRunHistory planRun = int.TryParse(test.Obj_ref, out tpId) ? DBHelper.LoadRunHistory(model, tpRunId, tpId) : new TestSuiteRunHistory();
                    // The status is written onto the suite's test object in memory; only the
                    // message goes into the history row.
                    test.Status = planRun.Status;
                    history.Message = planRun.Message;
                    DBHelper.UpdateTestRun(model, history, tpRunId);
                }

                // CreatedDate stays the start time, so the gap between the two dates is the run's
                // length.
                run.ModifiedDate = DateTime.Now;
                DBHelper.UpdateTestSuiteRun(suite, model, run);
                Logger4Net.Write(LogLevel.Info, suite.Name + " run " + run.ts_run_id + " completed.");
                OnViewModelLoaded();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and any records already written stay in place.
                Logger4Net.WriteException(ex);
            }
        }

        public void DisposeViewModel()
        {
            base.Dispose();
        }
    }
}
