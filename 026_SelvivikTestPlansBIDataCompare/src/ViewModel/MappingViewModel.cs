/*
 * Holds the state of the column-mapping step for one data-compare test case of a test plan. That
 * state is two column lists, their column and join mappings, settings, a busy indicator and a
 * cancellation source, most of them created lazily on first read. Commands expose UI actions.
 * Global EventsHandler events are routed back to the same actions only when the flavor id, plan id
 * and name, and test case id all match this instance. InitializeData subscribes to those events
 * and UnInitializeData removes them; CloseAction raises the test-case save event and then
 * unsubscribes, so a closed step stops reacting to later broadcasts.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Threading;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class MappingViewModel : SelvivikViewModelBase, IViewModel
    {
        private bool disposed;

        /// <summary>
        /// Built on first read and then reused, so every binding to NavigationCommand shares one
        /// command object.
        /// </summary>
        private DelegateCommand<string> _navigationCommand;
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

        /// <summary>
        /// Starts true, so dragging is allowed until something sets canDrag to false.
        /// </summary>
        private bool _canDrag = true;

        public bool canDrag
        {
            get
            {
                return _canDrag;
            }
            set
            {
                _canDrag = value;
                // There is no equality check, so assigning the same value still raises a change
                // notification.
                OnPropertyChanged(() => canDrag);
            }
        }

        private ProgressBarItem _CurrentStep_Mapping;
        public ProgressBarItem CurrentStep_Mapping
        {
            get { return _CurrentStep_Mapping; }
            // Assigning a step marks it selected and sets its header background; the step assigned
            // before is left untouched, and null only clears the field.
            set
            {
                _CurrentStep_Mapping = value;
                if (value != null)
                {
                    value.IsSelected = true;
                    value.HeaderBackground = "#FFD9D9D9";
                }
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }

        /// <summary>
        /// Starts as an empty TestPlan, so the Id and Name comparisons in the event handlers work
        /// before a plan is assigned.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        public TestPlan Test_Plan
        {
            get
            {
                return _testPlan;
            }
            // Unlike the other setters, this one raises no change notification, so bindings on
            // Test_Plan do not refresh when it is replaced.
            set
            {
                _testPlan = value;
            }
        }

        private CancellationTokenSource _Task_Canceller;
        public CancellationTokenSource Task_Canceller
        {
            // A null field is replaced with a new source, so setting Task_Canceller to null makes
            // the next read return a fresh, uncancelled source.
            get
            {
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        private IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            // Created on first read so that CloseAction's finally block always has an indicator to
            // clear.
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }
        private DataCompareSettings _settings;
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
            // CurrentStep_Mapping must be assigned before Settings is set, because the new value
            // is also written into that step's parameters under ConstantNames.Settings.
            set
            {
                _settings = value;
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }

        private DataCompareModel _DataCompare_Model;
        public DataCompareModel DataCompare_Model
        {
            // Created empty on first read; its TestCaseId is what the event handlers compare
            // against to decide whether an event targets this step.
            get
            {
                if (_DataCompare_Model == null)
                {
                    _DataCompare_Model = new DataCompareModel();
                }
                return _DataCompare_Model;
            }
            set
            {
                _DataCompare_Model = value;
                OnPropertyChanged(() => DataCompare_Model);
            }
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveAction);
                }
                return _saveCommand;
            }
        }

        private DelegateCommand _closeCommand;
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

        /// <summary>
        /// This command is the Telerik DelegateCommand, unlike the Save and Close commands; the
        /// map-columns event handler calls the same ReMapAction with the event tag's string form.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _reMapCommand;
        public Telerik.Windows.Controls.DelegateCommand ReMapCommand
        {
            get
            {
                if (_reMapCommand == null)
                {
                    _reMapCommand = new Telerik.Windows.Controls.DelegateCommand(ReMapAction);
                }
                return _reMapCommand;
            }
        }
        /// <summary>
        /// Every path ends in the finally block, including the early return and a logged exception.
        /// If raising the save event throws, UnInitializeData is skipped and the subscriptions stay
        /// in place.
        /// </summary>
        async private void CloseAction()
        {
            try
            {
                // On a server instance nothing is raised or unsubscribed, but the busy state is
                // still cleared below.
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                // The save event carries the plan as sender and the current model as data, so
                // listeners can store the mapping before this step detaches.
                EventsHandler.RaiseOnDCTCSave(this.Test_Plan, new CommonEventArgs() { Data = this.DataCompare_Model });
                // Unsubscribing after the raise means this instance still receives any event that
                // handlers of the save broadcast raise synchronously.
                UnInitializeData();
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                // Raised with IsBusy false even when nothing set the cursor busy, so listeners
                // must tolerate a redundant clear.
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Each of the six column collections below is created empty on first read, so bindings
        /// never see null; only replacing a whole collection raises a change notification here.
        /// </summary>
        private MappingColumnCollection _ColumnList_One;
        public MappingColumnCollection ColumnList_One
        {
            get
            {
                if (_ColumnList_One == null)
                {
                    _ColumnList_One = new MappingColumnCollection();
                }
                return _ColumnList_One;
            }
            set
            {
                _ColumnList_One = value;
                OnPropertyChanged(() => ColumnList_One);
            }
        }

        private MappingColumnCollection _ColumnList_Two;
        public MappingColumnCollection ColumnList_Two
        {
            get
            {
                if (_ColumnList_Two == null)
                {
                    _ColumnList_Two = new MappingColumnCollection();
                }
                return _ColumnList_Two;
            }
            set
            {
                _ColumnList_Two = value;
                OnPropertyChanged(() => ColumnList_Two);
            }
        }

        private MappingColumnCollection _ColumnMapping_One;
        public MappingColumnCollection ColumnMapping_One
        {
            get
            {
                if (_ColumnMapping_One == null)
                {
                    _ColumnMapping_One = new MappingColumnCollection();
                }
                return _ColumnMapping_One;
            }
            set
            {
                _ColumnMapping_One = value;
                OnPropertyChanged(() => ColumnMapping_One);
            }
        }

        private MappingColumnCollection _ColumnMapping_Two;
        public MappingColumnCollection ColumnMapping_Two
        {
            get
            {
                if (_ColumnMapping_Two == null)
                {
                    _ColumnMapping_Two = new MappingColumnCollection();
                }
                return _ColumnMapping_Two;
            }
            set
            {
                _ColumnMapping_Two = value;
                OnPropertyChanged(() => ColumnMapping_Two);
            }
        }

        private MappingColumnCollection _JoinMapping_One;
        public MappingColumnCollection JoinMapping_One
        {
            get
            {
                if (_JoinMapping_One == null)
                {
                    _JoinMapping_One = new MappingColumnCollection();
                }
                return _JoinMapping_One;
            }
            set
            {
                _JoinMapping_One = value;
                OnPropertyChanged(() => JoinMapping_One);
            }
        }

        private MappingColumnCollection _JoinMapping_Two;
        public MappingColumnCollection JoinMapping_Two
        {
            get
            {
                if (_JoinMapping_Two == null)
                {
                    _JoinMapping_Two = new MappingColumnCollection();
                }
                return _JoinMapping_Two;
            }
            set
            {
                _JoinMapping_Two = value;
                OnPropertyChanged(() => JoinMapping_Two);
            }
        }

        /// <summary>
        /// Construction subscribes to nothing; events reach this instance only after InitializeData
        /// has run.
        /// </summary>
        public MappingViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
            // Passes a null parameter, so AfterLoad is invoked the same way a parameterless
            // command would invoke it.
            AfterLoad(null);
        }

        public void RefreshModelLoaded()
        {
            // Calls LoadAction with null rather than AfterLoad, so a refresh takes a different
            // path from the first load.
            LoadAction(null);
        }

        /// <summary>
        /// Each += adds another handler, so two calls without UnInitializeData in between make
        /// every matched event run its action twice.
        /// </summary>
        private void InitializeData()
        {
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
            EventsHandler.OnDCSave += EventsHandler_OnDCSave;
            EventsHandler.OnDCTestCaseSave += EventsHandler_OnDCTestCaseSave;
            EventsHandler.OnDCTestCaseClose += EventsHandler_OnDCTestCaseClose;
            EventsHandler.OnDCTestCaseNavigate += EventsHandler_OnDCTestCaseNavigate;
            EventsHandler.OnDCTestCaseMapColumnsClick += EventsHandler_OnDCTestCaseMapColumnsClick;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing for C# events, so an extra call
        /// after CloseAction has no effect.
        /// </summary>
        private void UnInitializeData()
        {
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnDCSave -= EventsHandler_OnDCSave;
            EventsHandler.OnDCTestCaseSave -= EventsHandler_OnDCTestCaseSave;
            EventsHandler.OnDCTestCaseClose -= EventsHandler_OnDCTestCaseClose;
            EventsHandler.OnDCTestCaseNavigate -= EventsHandler_OnDCTestCaseNavigate;
            EventsHandler.OnDCTestCaseMapColumnsClick -= EventsHandler_OnDCTestCaseMapColumnsClick;
        }

        private void EventsHandler_OnDCTestCaseClose(object sender, CommonEventArgs e)
        {
            // The && chain short-circuits, so e.Data and e.Plan are cast only after the flavor id
            // matches; a mismatching payload type then throws InvalidCastException. For example,
            // with two steps open on the same plan for test cases 5 and 7, an event carrying
            // TestCaseId 7 closes only the second.
            if (e.Id == (int)ProductFlavorEnum.BIDataCompare && ((TestPlan)e.Data).Id == this.Test_Plan.Id && ((TestPlan)e.Data).Name == this.Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
            {
                CloseAction();
            }
        }

        private void EventsHandler_OnDCTestCaseMapColumnsClick(object sender, CommonEventArgs e)
        {
            // Same four-part match as the close handler; Tag must be non-null because ToString is
            // called on it before ReMapAction receives the text.
            if (e.Id == (int)ProductFlavorEnum.BIDataCompare && ((TestPlan)e.Data).Id == this.Test_Plan.Id && ((TestPlan)e.Data).Name == this.Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
            {
                ReMapAction(e.Tag.ToString());
            }
        }

        private void EventsHandler_OnDCTestCaseSave(object sender, CommonEventArgs e)
        {
            // A matching save event runs the same SaveAction as SaveCommand, so saving from the
            // toolbar and saving by broadcast behave alike.
            if (e.Id == (int)ProductFlavorEnum.BIDataCompare && ((TestPlan)e.Data).Id == this.Test_Plan.Id && ((TestPlan)e.Data).Name == this.Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
            {
                SaveAction();
            }
        }

        private void EventsHandler_OnDCTestCaseNavigate(object sender, CommonEventArgs e)
        {
            if (e.Id == (int)ProductFlavorEnum.BIDataCompare && ((TestPlan)e.Data).Id == this.Test_Plan.Id && ((TestPlan)e.Data).Name == this.Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
            {
                // The tag is passed through unchanged, whereas the map-columns handler converts
                // its tag to a string first.
                NavigationAction(e.Tag);
            }
        }
    }
}
