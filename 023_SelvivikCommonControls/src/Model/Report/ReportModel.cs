/*
 * A bindable view model for one report entry, with its child sheet entries held in
 * SheetModelCollection. Almost every setter stores its value and raises a property change.
 * Description, ReportPath and BIModel also set IsDirty. Setting BIModel resolves the given model
 * against a user collection, reloading that collection from the model's mapping when needed. It
 * then rebuilds FormatCollection from the shared export format list, which the ModelType setter
 * also does. Most string getters turn a null backing field into an empty string, so readers never
 * receive null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Security;
using System.Web;
using System.Xml.Serialization;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Data;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.Report
{
	public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
	{
		/// <summary>
		/// Query string fragments, each starting with an ampersand so it can be appended after
		/// existing parameters; this one ends in "=" and needs a size value written after it.
		/// </summary>
		private const string standardParameters_one = "&:size=";

		private const string standardParameters_two = "&toolbar=no";

		private const string tableauDataParameters_one = "&valueformat=formattedValue";

		/// <summary>
		/// This fragment and tableauDataParameters_four give includeallcolumns opposite values, so
		/// at most one of them belongs in a single query.
		/// </summary>
		private const string tableauDataParameters_two = "&includeallcolumns=false";

		private const string tableauDataParameters_three = "&resultset=summary";

		private const string tableauDataParameters_four = "&includeallcolumns=true";

		private const string tableauDataParameters_five = "&resultset=fulldata";

		private int _testCaseid;

		private string _description;

		private TestPlan _testPlan;

		private BIModelType _modelType;

		private string _reportPath;

		private EStatus _dataLoadStatus;

		private string _sap_Report_CUID;

		private BIModel _bIModel;

		private BIModelCollection _userCollection;

		private EStatus _access;

		private bool _isDirty;

		private bool _isdone;

		private string _project_id;

		private string _workbook_id;

		private string _tab_user_id;

		private int _parent_id;

		private ReportModelCollection _SheetModelCollection;

		private bool _isExpanded;

		private bool _ChildGridBinding;

		private string _view_id;

		private string _worksheet_id;

		private string _SiteId;

		private string _tableau_content_url;

		private string _uniqueId;

		private object _browserControl;

		/// <summary>
		/// Raised with the test case id and name each time the browser control is set.
		/// </summary>
		public event EventHandler<CommonEventArgs> com;

		public PostMessageDelegate PostCallBack;

		public PostMessageDelegate BrowserPoolDelegate;

		public event EventHandler<CommonEventArgs> OnBrowserChanged;

		public int TestCaseId
		{
			get
			{
				return _testCaseid;
			}
			set
			{
				_testCaseid = value;
				// Unlike Description and ReportPath, changing the test case id does not mark the
				// model dirty.
				OnPropertyChanged((Expression<Func<int>>)(() => TestCaseId));
			}
		}

		public string Description
		{
			get
			{
				// Assigning null is allowed: the field is replaced by an empty string on the next
				// read.
				if (string.IsNullOrEmpty(_description))
				{
					_description = string.Empty;
				}
				return _description;
			}
			set
			{
				_description = value;
				OnPropertyChanged((Expression<Func<string>>)(() => Description));
				// IsDirty is set on every assignment, even when the new text equals the old one.
				IsDirty = true;
			}
		}

		public TestPlan TestPlan
		{
			get
			{
				return _testPlan;
			}
			set
			{
				_testPlan = value;
				OnPropertyChanged((Expression<Func<TestPlan>>)(() => TestPlan));
			}
		}

		public BIModelType ModelType
		{
			get
			{
				return _modelType;
			}
			set
			{
				// The field is stored before the rebuild because the format query filters on
				// _modelType.
				_modelType = value;
				// With no BIModel the format list keeps its previous contents, yet both change
				// notifications still fire. As an example, rows PDF (ID 1), PDF (ID 3) and html
				// (ID 2) for the same software and model type yield just ["PDF"]. The uppercase
				// comparison drops html whatever its case, and Distinct keeps the first PDF in ID
				// order.
				if (BIModel != null)
				{
					FormatCollection = new ObservableCollection<string>((from r in TreeModelData.Instance.Export_Format_collection.Where((AllowedFormat r) => r.Soft_type == BIModel.BI_Type.softwareType && r.Format.ToUpper() != "HTML" && r.Model_Type == _modelType).OrderBy((AllowedFormat r) => r.ID)
																		 select r.Format into r
																		 select r).Distinct().ToArray());
				}
				OnPropertyChanged((Expression<Func<ObservableCollection<string>>>)(() => FormatCollection));
				OnPropertyChanged((Expression<Func<BIModelType>>)(() => ModelType));
			}
		}

		public string ReportPath
		{
			get
			{
				if (string.IsNullOrEmpty(_reportPath))
				{
					_reportPath = string.Empty;
				}
				return _reportPath;
			}
			set
			{
				_reportPath = value;
				OnPropertyChanged((Expression<Func<string>>)(() => ReportPath));
				IsDirty = true;
			}
		}

		[JsonIgnore]
		[XmlIgnore]
		public EStatus DataLoadStatus
		{
			get
			{
				return _dataLoadStatus;
			}
			set
			{
				_dataLoadStatus = value;
				OnPropertyChanged((Expression<Func<EStatus>>)(() => DataLoadStatus));
			}
		}

		public string sap_Report_CUID
		{
			get
			{
				if (string.IsNullOrEmpty(_sap_Report_CUID))
				{
					_sap_Report_CUID = string.Empty;
				}
				return _sap_Report_CUID;
			}
			set
			{
				_sap_Report_CUID = value;
				OnPropertyChanged((Expression<Func<string>>)(() => sap_Report_CUID));
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
				// The value cascades through the whole tree, because each child's own setter
				// passes it on to that child's sheets. ToList iterates over a snapshot of the
				// collection.
				SheetModelCollection.ToList().ForEach(delegate (ReportModel s)
				{
					s.IsSelected = value;
				});
				OnPropertyChanged((Expression<Func<bool>>)(() => IsSelected));
			}
		}

		public BIModel BIModel
		{
			get
			{
				return _bIModel;
			}
			set
			{
				// A null assignment changes nothing stored, but the notifications and IsDirty
				// below still run.
				if (value != null)
				{
					// If UserCollection is null and no mapping lookup happens, the caller's object
					// is kept unchanged.
					_bIModel = value;
					if (UserCollection != null && value != null)
					{
						// The caller's object is swapped for the matching instance from the
						// collection when user name, actual user name and namespace all agree. If
						// none matches, the field becomes null.
						_bIModel = UserCollection.Where((BIModel u) => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
					}
					// The collection is reloaded only when the match failed and the value carries
					// a mapping. Otherwise _bIModel can stay null.
					if (_bIModel == null && value != null && value.Mapping != null)
					{
						UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
						if (UserCollection != null)
						{
							// Matching on actual user name and user name runs first, so the second,
							// looser query only runs when this one finds nothing.
							_bIModel = UserCollection.Where((BIModel u) => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
							if (_bIModel == null)
							{
								_bIModel = UserCollection.Where((BIModel u) => u.ActualUserName == value.ActualUserName).FirstOrDefault();
							}
							// IsDirty is set here even when both lookups found nothing.
							IsDirty = true;
						}
					}
					if (_bIModel != null)
					{
						_ = ModelType;
						// This is the same filter as in the ModelType setter, but it uses the
						// resolved model's software type rather than the object passed in.
						FormatCollection = new ObservableCollection<string>((from r in TreeModelData.Instance.Export_Format_collection.Where((AllowedFormat r) => r.Soft_type == _bIModel.BI_Type.softwareType && r.Format.ToUpper() != "HTML" && r.Model_Type == ModelType).OrderBy((AllowedFormat r) => r.ID)
																			 select r.Format into r
																			 select r).Distinct().ToArray());
					}
				}
				OnPropertyChanged((Expression<Func<ObservableCollection<string>>>)(() => FormatCollection));
				OnPropertyChanged((Expression<Func<BIModel>>)(() => BIModel));
				// Every assignment marks the model dirty, including a null one that leaves BIModel
				// unchanged.
				IsDirty = true;
			}
		}
		/// <summary>
		/// Excluded from XML and JSON serialization, so a deserialized model starts without a user
		/// collection.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public BIModelCollection UserCollection
		{
			get
			{
				return _userCollection;
			}
			set
			{
				_userCollection = value;
				OnPropertyChanged((Expression<Func<BIModelCollection>>)(() => UserCollection));
			}
		}

		[XmlIgnore]
		[JsonIgnore]
		public EStatus Access
		{
			get
			{
				return _access;
			}
			set
			{
				_access = value;
				OnPropertyChanged((Expression<Func<EStatus>>)(() => Access));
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
				OnPropertyChanged((Expression<Func<bool>>)(() => IsDirty));
			}
		}

		public bool IsDone
		{
			get
			{
				return _isdone;
			}
			set
			{
				_isdone = value;
				OnPropertyChanged((Expression<Func<bool>>)(() => IsDone));
			}
		}

		public string Project_Id
		{
			get
			{
				if (string.IsNullOrEmpty(_project_id))
				{
					_project_id = string.Empty;
				}
				return _project_id;
			}
			set
			{
				_project_id = value;
				OnPropertyChanged((Expression<Func<string>>)(() => Project_Id));
			}
		}

		public string Workbook_id
		{
			get
			{
				if (string.IsNullOrEmpty(_workbook_id))
				{
					_workbook_id = string.Empty;
				}
				return _workbook_id;
			}
			set
			{
				_workbook_id = value;
				OnPropertyChanged((Expression<Func<string>>)(() => Workbook_id));
			}
		}

		public string Tab_User_id
		{
			get
			{
				if (string.IsNullOrEmpty(_tab_user_id))
				{
					_tab_user_id = string.Empty;
				}
				return _tab_user_id;
			}
			set
			{
				_tab_user_id = value;
				OnPropertyChanged((Expression<Func<string>>)(() => Tab_User_id));
			}
		}

		public int Parent_Id
		{
			get
			{
				return _parent_id;
			}
			set
			{
				_parent_id = value;
				OnPropertyChanged((Expression<Func<int>>)(() => Parent_Id));
			}
		}

		public ReportModelCollection SheetModelCollection
		{
			get
			{
				// The collection is created on first read, so callers such as the IsSelected
				// setter never get null. This holds even after null has been assigned.
				if (_SheetModelCollection == null)
				{
					_SheetModelCollection = new ReportModelCollection();
				}
				return _SheetModelCollection;
			}
			set
			{
				_SheetModelCollection = value;
				OnPropertyChanged((Expression<Func<ReportModelCollection>>)(() => SheetModelCollection));
			}
		}

		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				_isExpanded = value;
				OnPropertyChanged((Expression<Func<bool>>)(() => IsExpanded));
			}
		}

		public bool ChildGridBinding
		{
			get
			{
				return _ChildGridBinding;
			}
			set
			{
				_ChildGridBinding = value;
				OnPropertyChanged((Expression<Func<bool>>)(() => ChildGridBinding));
			}
		}

		public string View_id
		{
			get
			{
				if (string.IsNullOrEmpty(_view_id))
				{
					_view_id = string.Empty;
				}
				return _view_id;
			}
			set
			{
				_view_id = value;
				OnPropertyChanged((Expression<Func<string>>)(() => View_id));
			}
		}

		public string Worksheet_Id
		{
			get
			{
				if (string.IsNullOrEmpty(_worksheet_id))
				{
					_worksheet_id = string.Empty;
				}
				// Only the value returned is trimmed; the stored field keeps any surrounding
				// whitespace.
				return _worksheet_id.Trim();
			}
			set
			{
				_worksheet_id = value;
				OnPropertyChanged((Expression<Func<string>>)(() => Worksheet_Id));
			}
		}

		public string SiteId
		{
			get
			{
				if (string.IsNullOrEmpty(_SiteId))
				{
					_SiteId = string.Empty;
				}
				// This is trimmed on read like Worksheet_Id, while the untrimmed value stays in
				// _SiteId.
				return _SiteId.Trim();
			}
			set
			{
				_SiteId = value;
				OnPropertyChanged((Expression<Func<string>>)(() => SiteId));
			}
		}

		public string tableau_content_url
		{
			get
			{
				// An unset content URL reads as an empty string, never null.
				if (string.IsNullOrEmpty(_tableau_content_url))
				{
					_tableau_content_url = string.Empty;
				}
				return _tableau_content_url;
			}
			set
			{
				_tableau_content_url = value;
				OnPropertyChanged((Expression<Func<string>>)(() => tableau_content_url));
			}
		}
	}
}
