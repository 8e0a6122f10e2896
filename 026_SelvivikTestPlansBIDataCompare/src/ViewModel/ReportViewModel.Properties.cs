using Selvivik.TestPlans.BIDataCompare.Data;
using Selvivik.Common.Logging;
using Selvivik.Common;
using System.Threading.Tasks;
using System.Collections.Generic;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Runtime.CompilerServices;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        private TestPlan _test_Plan;
        private DBModel _dbModel;
        private RLS_PowerBI_Model _rLS_PowerBI_Model_Primary;
        private BIModel _bIModel_connection_String_Primary;
        private System.Windows.Threading.DispatcherTimer timer_old;

        /// <summary>
        /// The plan whose test case this screen edits.
        /// </summary>
        public TestPlan Test_Plan
        {
            get { return _test_Plan; }
            set
            {
                _test_Plan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }

        /// <summary>
        /// The database connection of the plan's query side.
        /// </summary>
        public DBModel DBModel
        {
            get { return _dbModel; }
            set
            {
                _dbModel = value;
                OnPropertyChanged(() => DBModel);
            }
        }

        /// <summary>
        /// The users of the source connection.
        /// </summary>
        public BIModelCollection UserCollection_One
        {
            get { return _userCollection_Source_One; }
            set { _userCollection_Source_One = value; }
        }

        /// <summary>
        /// The users of the target connection.
        /// </summary>
        public BIModelCollection UserCollection_Two
        {
            get
            {
                if (_userCollection_Two == null)
                {
                    _userCollection_Two = new BIModelCollection();
                }
                return _userCollection_Two;
            }
            set
            {
                _userCollection_Two = value;
                OnPropertyChanged(() => UserCollection_Two);
            }
        }

        /// <summary>
        /// The Power BI security models of the source side.
        /// </summary>
        public RLS_PowerBI_ModelCollection SecurityPowerbiCollection
        {
            get { return _SecurityPowerbiCollection_Source; }
            set { _SecurityPowerbiCollection_Source = value; }
        }

        public RLS_PowerBI_Model RLS_PowerBI_Model_Primary
        {
            get { return _rLS_PowerBI_Model_Primary; }
            set
            {
                _rLS_PowerBI_Model_Primary = value;
                OnPropertyChanged(() => RLS_PowerBI_Model_Primary);
            }
        }

        /// <summary>
        /// The connection chosen by name for the source side.
        /// </summary>
        public BIModel BIModel_connection_String_Primary
        {
            get { return _bIModel_connection_String_Primary; }
            set
            {
                _bIModel_connection_String_Primary = value;
                OnPropertyChanged(() => BIModel_connection_String_Primary);
            }
        }

        /// <summary>
        /// Raises the change of the calling property through the given notifier.
        /// </summary>
        private void OnNotifyPropertyChanged(Action<string> notify, [CallerMemberName] string propertyName = null)
        {
            notify(propertyName);
        }

        private void onPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// True when the users' sessions on the BI server are open (logging in where needed).
        /// </summary>
        public async Task<bool> CheckConnectionSession(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            return await BIOperationsManager.Instance.CheckConnectionSession(biConnectionType, connectionUsers, Settings != null ? Settings.TimeOut : 0);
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
