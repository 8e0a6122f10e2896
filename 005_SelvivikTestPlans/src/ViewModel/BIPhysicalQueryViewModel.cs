/*
 * Backing state for a view model that drives a BI physical-query test plan screen. It builds most
 * of its collaborators lazily, on first read: the label view, the busy model, the cancellation
 * source, the settings and the two step lists. The BI lists come from the shared `TreeModelData`
 * and `LicenseModelData` instances, filtered to OBIEE, and they are rebuilt on every read. Setting
 * `TestPlan` copies the plan into the base class and then calls `SetGroupsSelection`. Setting
 * `SelectedProgressItem` marks the matching step in both step lists and can raise a menu-selection
 * event that points the UI at "Properties".
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using DC = Selvivik.Common;
using DCDEvents = Selvivik.Common.Events;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
	{
		#region Variables
		private LabelView _labelControl;
		private int _radwizard_selectedpageindex;
		System.Timers.Timer timer;
		System.Timers.Timer bm_timer;
		private CancellationTokenSource _Task_Canceller;
		private IsBusyModel _Is_busyModel;
		private bool _isNext;
		private bool _isDirty;
		/// <summary>
		/// The step list and its tab counterpart are meant to hold steps with the same `Tag`
		/// values, because `SelectedProgressItem` looks each new selection up in both by `Tag`.
		/// </summary>
		private ObservableCollection<Selvivik.Entities.ProgressBarItem> _testPlanSteps = null;
		private ObservableCollection<Selvivik.Entities.ProgressBarItem> _testPlanSteps_Tab = null;
		private Selvivik.Entities.BIModel _bIModel;
		private BIModelCollection _userCollection;
		private BISoftwareTypeCollection _BISoftwareTypes_Selected;
		private Selvivik.Entities.TestPlan _testPlan;
		private PhysicalQuerySettings _settings = null;
		private string _Final_Status = string.Empty;
		private int _All_Value;
		private int _Pass_Value;
		private int _Fail_Value;
		private int _Warning_Value;
		private int _Error_Value;
		private int _Running_Value;
		private bool _Is_All_Checked;
		private bool _Is_Pass_Checked;
		private bool _Is_Fail_Checked;
		private bool _Is_Warning_Checked;
		private bool _Is_Error_Checked;
		private bool _Is_Running_Checked;
		
#endregion
		Selvivik.Common.Command.DelegateCommand _saveNotifyCommand;
		DelegateCommand _ViewReportXML_BM_DataCommand, _ViewReportXML_RS_DataCommand, _ViewReportXMLDifferencesCommand, _ViewPhyQuery_BM_DataCommand, _ViewPhyQuery_RS_DataCommand, _ViewPhyQueryDifferencesCommand, _ViewLogQuery_BM_DataCommand, _ViewLogQuery_RS_DataCommand, _ViewLogQueryDifferencesCommand;
		ICollectionView notify;
		Selvivik.Common.Command.DelegateCommand<object> _removeTestPlanRunsCommand;
		Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;
		Selvivik.Common.Command.DelegateCommand _refreshBenchmarkCommand;
		Selvivik.Common.Command.DelegateCommand<object> _ViewTextCommand;
		Selvivik.Common.Command.DelegateCommand<object> _TabSelectionCommand;
		bool _is_BreadCrumClick;
		DelegateCommand _SendEmailCommand;
		bool disposed;

		private Selvivik.Common.Command.DelegateCommand<object> _EditParameters;
		private ObservableCollection<Parameter_Collection_Values> _Param_Collection;
		private ICollectionView _Parameters_Collection;

		public Visibility _ALMVisibilty = Visibility.Collapsed;

		private Visibility _almConnection_Visibilty;

		private ALMConnectionModel _SelectedALMConnection;

		private Selvivik.Common.Command.DelegateCommand _browseCommand;
		private bool popup;
		private Selvivik.Common.Command.DelegateCommand<object> _OpenHomeActionCommand;

		private Selvivik.Common.Command.DelegateCommand<object> _OpenRunHistoryCommand;

		private Selvivik.Common.Command.DelegateCommand<object> _OpenRunCommand;

		private Selvivik.Common.Command.DelegateCommand<object> _OpenStatisticsCommand;

		private Selvivik.Common.Command.DelegateCommand _PropertiesCommand;
		private PQMenuItem _root;
		private PQMenuItem _SelectedDCITEM;

		private bool _from_properties;

#region Properties

		/// <summary>
		/// Built once, from whatever `TestPlan` holds on the first read. If `TestPlan` is still
		/// null at that moment, the view gets null, and a later change of `TestPlan` does not
		/// rebuild it unless the setter is used.
		/// </summary>
		public LabelView LabelControl
		{
			get
			{
				if (_labelControl == null)
				{
					_labelControl = new LabelView(this.TestPlan, null);
				}
				return _labelControl;
			}
			set
			{
				_labelControl = value;
				OnPropertyChanged(() => LabelControl);
			}
		}
		public int Radwizard_selectedpageindex
		{
			get
			{
				return _radwizard_selectedpageindex;
			}
			set
			{
				_radwizard_selectedpageindex = value;
				OnPropertyChanged(() => Radwizard_selectedpageindex);
			}
		}
		/// <summary>
		/// A `CancellationTokenSource` cannot be un-cancelled. After a cancel, assign a new
		/// instance or null; null makes the next read create a fresh source.
		/// </summary>
		public CancellationTokenSource Task_Canceller
		{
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
		public IsBusyModel Is_BusyModel
		{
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


		public bool IsNext
		{
			get
			{
				return _isNext;
			}
			set
			{
				_isNext = value;
				OnPropertyChanged(() => IsNext);
			}
		}
		public bool IsDirty
		{
			get
			{
				return _isDirty;
			}
			set
			{
				_isDirty = value;
				OnPropertyChanged(() => IsDirty);
			}
		}
		/// <summary>
		/// The change notification is raised only when a different collection instance is assigned.
		/// Adding items to the current collection relies on `ObservableCollection` events instead.
		/// </summary>
		public ObservableCollection<ProgressBarItem> TestPlanSteps
		{
			get
			{
				if (_testPlanSteps == null)
				{
					_testPlanSteps = new ObservableCollection<ProgressBarItem>();
				}
				return _testPlanSteps;
			}
			set
			{
				if (_testPlanSteps != value)
				{
					_testPlanSteps = value;
					OnPropertyChanged(() => TestPlanSteps);
				}
			}
		}

		public ObservableCollection<ProgressBarItem> TestPlanSteps_Tab
		{
			get
			{
				if (_testPlanSteps_Tab == null)
				{
					_testPlanSteps_Tab = new ObservableCollection<ProgressBarItem>();
				}
				return _testPlanSteps_Tab;
			}
			set
			{
				if (_testPlanSteps_Tab != value)
				{
					_testPlanSteps_Tab = value;
					OnPropertyChanged(() => TestPlanSteps_Tab);
				}
			}
		}
		/// <summary>
		/// The setter writes through to `TestPlan.BIModel`, so `TestPlan` must be set first or this
		/// throws. The getter's default model is not attached to the plan.
		/// </summary>
		public BIModel BIModel
		{
			get
			{
				if (_bIModel == null)
				{
					_bIModel = new Selvivik.Entities.BIModel();
				}
				return _bIModel;
			}
			set
			{
				_bIModel = value;
				this.TestPlan.BIModel = _bIModel;
				OnPropertyChanged(() => BIModel);                
			}
		}

		/// <summary>
		/// Recomputed from the shared tree on every read, keyed by the current `BIModel.Mapping`,
		/// so it follows changes to the model's mapping without caching.
		/// </summary>
		public BIModelCollection UserCollection
		{
			get
			{
				return Selvivik.Data.TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping);
			}
		}

		/// <summary>
		/// Only the children of the first root node are considered, keeping those whose software
		/// type is OBIEE. An empty tree yields an empty collection. Each read returns a new
		/// instance.
		/// </summary>
		public BIModelCollection BICollection
		{
			get
			{
				BIModelCollection rootModel = new BIModelCollection();
				if (Selvivik.Data.TreeModelData.Instance.Collection.Count > 0)
				{
					var conModel = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType.Equals(Selvivik.Entities.BISoftware.OBIEE)).ToList();

					if (conModel != null)
					{
						rootModel = new BIModelCollection(conModel);
					}
					return rootModel;
				}
				return new BIModelCollection();
			}
		}
		
		/// <summary>
		/// Matches the description case-insensitively by upper-casing it, so "obiee" and "OBIEE"
		/// both pass. A type must also have `IsSelected` set to true.
		/// </summary>
		public BISoftwareTypeCollection BISoftwareTypes_Selected
		{
			get
			{
				BISoftwareTypeCollection BISoftwareTypes_SelectedCollection = new BISoftwareTypeCollection();
				BISoftwareTypes_SelectedCollection = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(p => p.softwareType_description.ToUpper() == "OBIEE" && p.IsSelected == true).ToList());
				return BISoftwareTypes_SelectedCollection;
			}
		}

		public Selvivik.Data.TreeModelData TreeData
		{
			get
			{
				return Selvivik.Data.TreeModelData.Instance;
			}
		}
		/// <summary>
		/// No property-change event is raised here. The field and `TestPlan_Details` are updated
		/// before `SetGroupsSelection` runs, so that call sees the new plan.
		/// </summary>
		public Selvivik.Entities.TestPlan TestPlan
		{
			get
			{
				return _testPlan;
			}
			set
			{
				_testPlan = value;
				base.TestPlan_Details = _testPlan;
				SetGroupsSelection();
			}
		}

		public ProgressBarItem SelectedProgressItem
		{
			get
			{
				return _selectedProgressItem;
			}
			set
			{
				_selectedProgressItem = value;

                // Every step is cleared first and then only the step with the same `Tag` is
                // marked. If `value` is null, or no step in the first list matches, the exception
                // is caught: the first list stays fully cleared and the tab list is left
                // untouched. Either way, the code below still runs.
                try
                {
                    TestPlanSteps.ToList().ForEach(c => c.IsSelected = false);
                    TestPlanSteps.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;

                    TestPlanSteps_Tab.ToList().ForEach(c => c.IsSelected = false);
                    TestPlanSteps_Tab.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                  
                }
                catch { }

					// The Properties event fires for a plan with `Id` at or below 0, or when
					// `From_properties` is true, provided the current menu item is not
					// "Properties" or `Id` is exactly 0. Example: `Id` = 0 always fires. `Id` = -1
					// with `SelectedDCITEM` null and `From_properties` false fires nothing,
					// because neither inner condition holds.
					if (TestPlan != null)
					{
						if (TestPlan.Id <= 0 || From_properties == true)
						{
							if ((SelectedDCITEM != null && SelectedDCITEM.Header.ToUpper() != "PROPERTIES") || TestPlan.Id == 0)
							{
								EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Properties", Data = TestPlan });
							}
						}
					}
				// The notification is raised even when the step lookup above failed, so bindings
				// still see the new value.
				OnPropertyChanged(() => SelectedProgressItem);
			}
		}
		/// <summary>
		/// Created empty on the first read, so callers never get null unless null is assigned
		/// explicitly.
		/// </summary>
		public PhysicalQuerySettings Settings
		{
			get
			{
				if (_settings == null)
				{
					_settings = new PhysicalQuerySettings();
				}
				return _settings;
			}
			set
			{
				_settings = value;
				OnPropertyChanged(() => Settings);
			}
		}
#endregion
	}
}
