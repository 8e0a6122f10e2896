using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.Common;
using System.Threading.Tasks;
using System.Collections.Generic;
using Selvivik.Data;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        private TestPlan _testPlan;
        private BIModel _bIModel_One;
        private BIModel _bIModel_Two;
        private DBModel _dbModel;
        private RadWindow _window;
        private bool addByDefault = true;
        private string _target_Parameters;
        private ObservableCollection<VizObject> _worksheetsList_n;
        private ObservableCollection<DataCompareModelCollection> _source_Reports;
        private readonly object _Source_Lock = new object();
        private DBHelper_New dbhelper_new = new DBHelper_New();
        private bool _ShowBiCons;
        private Visibility _ShowBothConnections;
        private bool _busyIndicator_Parallel;

        /// <summary>
        /// The helper that runs the target query; the same one as dbhelper_new.
        /// </summary>
        private DBHelper_New Dbhelper_new
        {
            get { return dbhelper_new; }
        }

        public ObservableCollection<Parameter_Collection_Values> Param_Collection
        {
            get
            {
                if (_Param_Collection == null)
                {
                    _Param_Collection = new ObservableCollection<Parameter_Collection_Values>();
                }
                return _Param_Collection;
            }
            set
            {
                _Param_Collection = value;
                OnPropertyChanged(() => Param_Collection);
            }
        }

        public ICollectionView Parameters_Collection
        {
            get { return _Parameters_Collection; }
            set
            {
                _Parameters_Collection = value;
                OnPropertyChanged(() => Parameters_Collection);
            }
        }

        /// <summary>
        /// The target report's parameters as one query string.
        /// </summary>
        public string Target_Parameters
        {
            get { return _target_Parameters; }
            set
            {
                _target_Parameters = value;
                OnPropertyChanged(() => Target_Parameters);
            }
        }

        /// <summary>
        /// True while the reports of the list are run side by side.
        /// </summary>
        public bool BusyIndicator_Parallel
        {
            get { return _busyIndicator_Parallel; }
            set
            {
                _busyIndicator_Parallel = value;
                OnPropertyChanged(() => BusyIndicator_Parallel);
            }
        }

        /// <summary>
        /// The worksheets of the captured workbook.
        /// </summary>
        public ObservableCollection<VizObject> WorksheetsList_n
        {
            get
            {
                if (_worksheetsList_n == null)
                {
                    _worksheetsList_n = new ObservableCollection<VizObject>();
                }
                return _worksheetsList_n;
            }
            set
            {
                _worksheetsList_n = value;
                OnPropertyChanged(() => WorksheetsList_n);
            }
        }

        /// <summary>
        /// The source reports, grouped per test case; filled from other threads under _Source_Lock.
        /// </summary>
        public ObservableCollection<DataCompareModelCollection> Source_Reports
        {
            get { return _source_Reports; }
            set
            {
                _source_Reports = value;
                OnPropertyChanged(() => Source_Reports);
            }
        }

        /// <summary>
        /// True when the users' sessions on the BI server are open (logging in where needed).
        /// </summary>
        public async Task<bool> CheckConnectionSession(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            return await BIOperationsManager.Instance.CheckConnectionSession(biConnectionType, connectionUsers, Settings.TimeOut);
        }

        /// <summary>
        /// Stores the open test case: a TestCaseId of 0 is inserted, a positive one updated and
        /// marked clean. saveType names the kind of save ("Validation" or empty) in the log.
        /// </summary>
        public async Task SaveTestCases(string saveType = "")
        {
            if (Test_Plan == null || DataCompare_Model == null)
            {
                return;
            }
            Logger4Net.Write(LogLevel.Trace, "Saving test case " + DataCompare_Model.TestcaseName + (string.IsNullOrEmpty(saveType) ? string.Empty : " (" + saveType + ")"));
            await Task.Run(() =>
            {
                if (DataCompare_Model.TestCaseId == 0)
                {
                    DBHelper.SavePages(Test_Plan, DataCompare_Model);
                }
                else if (DataCompare_Model.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(Test_Plan, DataCompare_Model);
                    DataCompare_Model.IsDirty = false;
                }
            });
        }

        /// <summary>
        /// Stores the plan: a plan without an Id is inserted, any other updated. On the server the
        /// plan is not stored from here.
        /// </summary>
        private async Task SaveTestPlanData()
        {
            if (Test_Plan == null || GlobalSharedData.Instance.IsServer)
            {
                return;
            }
            await Task.Run(() =>
            {
                if (Test_Plan.Id == 0)
                {
                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }
            });
        }
    }
}
