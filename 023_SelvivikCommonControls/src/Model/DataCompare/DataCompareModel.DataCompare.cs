/*
 * Adds the data-compare screen state to DataCompareModel as change-notifying properties, plus two
 * browser callbacks. Every setter stores its value and then raises OnPropertyChanged for its own
 * name, even when the value is unchanged. String getters never return null: a null field is
 * replaced by string.Empty on read, without a notice, so a binding that sets null reads back
 * empty. Collections and objects are kept as given, except EtlTestCaseCollection, which is created
 * on first read. Source_PostMessage and Target_PostMessage store a browser handed over in a
 * request and then report it to BrowserPoolDelegate.
 */
using System;
using System.Net;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>
    /// The members of a data-compare test case that the data-compare screens set and read: the
    /// choices shown for each side, the connections and plan of the target side, the load state,
    /// the viewer state and the browser callbacks.
    /// </summary>
    public partial class DataCompareModel
    {
        /// <summary>
        /// This list is not created on read: it stays null until a caller assigns one, so readers
        /// must check for null before enumerating.
        /// </summary>
        private System.Collections.Generic.List<DBModel> _EtlWorkschemaCollection;
        /// <summary>
        /// Replacing the list raises a notice, but adding to or removing from it raises none, since
        /// List&lt;T&gt; has no change events.
        /// </summary>
        public System.Collections.Generic.List<DBModel> EtlWorkschemaCollection { get { return _EtlWorkschemaCollection; } set { _EtlWorkschemaCollection = value; OnPropertyChanged(() => EtlWorkschemaCollection); } }

        private System.Collections.ObjectModel.ObservableCollection<ETLTestCaseModel> _EtlTestCaseCollection;
        /// <summary>
        /// The collection is created empty on first read and kept, so callers can add items at
        /// once. Being an ObservableCollection, it reports added or removed items to bindings,
        /// while replacing the whole collection raises the property notice. Setting null makes the
        /// next read create a new empty collection, without a notice.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ETLTestCaseModel> EtlTestCaseCollection { get { if (_EtlTestCaseCollection == null) { _EtlTestCaseCollection = new System.Collections.ObjectModel.ObservableCollection<ETLTestCaseModel>(); } return _EtlTestCaseCollection; } set { _EtlTestCaseCollection = value; OnPropertyChanged(() => EtlTestCaseCollection); } }

        private string _DC_Source_PageNames;
        /// <summary>
        /// This starts the null-to-empty read pattern that every string property below shares.
        /// After DC_Source_PageNames = null, a notice is raised, and the next read returns "" and
        /// stores it in the field.
        /// </summary>
        public string DC_Source_PageNames { get { if (_DC_Source_PageNames == null) { _DC_Source_PageNames = string.Empty; } return _DC_Source_PageNames; } set { _DC_Source_PageNames = value; OnPropertyChanged(() => DC_Source_PageNames); } }

        private DataSetFetchStatus _DataFetchStatus;
        /// <summary>
        /// The status is held as given and starts at the enum's zero value until it is set.
        /// </summary>
        public DataSetFetchStatus DataFetchStatus { get { return _DataFetchStatus; } set { _DataFetchStatus = value; OnPropertyChanged(() => DataFetchStatus); } }

        private CottonRestClient.ResourceCollection _SourcePageResourceCollection;
        /// <summary>
        /// Unlike EtlTestCaseCollection, this is not created on read, so it stays null until
        /// assigned. ResourceCollection is a List, so changing its items raises no notice.
        /// </summary>
        public CottonRestClient.ResourceCollection SourcePageResourceCollection { get { return _SourcePageResourceCollection; } set { _SourcePageResourceCollection = value; OnPropertyChanged(() => SourcePageResourceCollection); } }

        private string _DataFetchError;
        /// <summary>
        /// Because this reads as empty and never null, callers can test DataFetchError.Length == 0
        /// without a null check.
        /// </summary>
        public string DataFetchError { get { if (_DataFetchError == null) { _DataFetchError = string.Empty; } return _DataFetchError; } set { _DataFetchError = value; OnPropertyChanged(() => DataFetchError); } }

        private string _Source_Model_Type;
        public string Source_Model_Type { get { if (_Source_Model_Type == null) { _Source_Model_Type = string.Empty; } return _Source_Model_Type; } set { _Source_Model_Type = value; OnPropertyChanged(() => Source_Model_Type); } }

        private string _Target_Model_Type;
        public string Target_Model_Type { get { if (_Target_Model_Type == null) { _Target_Model_Type = string.Empty; } return _Target_Model_Type; } set { _Target_Model_Type = value; OnPropertyChanged(() => Target_Model_Type); } }

        private string _Source_Model_Type_SelectedItem;
        /// <summary>
        /// Source and target selections are separate fields with separate notices; setting one side
        /// never changes the other.
        /// </summary>
        public string Source_Model_Type_SelectedItem { get { if (_Source_Model_Type_SelectedItem == null) { _Source_Model_Type_SelectedItem = string.Empty; } return _Source_Model_Type_SelectedItem; } set { _Source_Model_Type_SelectedItem = value; OnPropertyChanged(() => Source_Model_Type_SelectedItem); } }

        private string _Target_Model_Type_SelectedItem;
        public string Target_Model_Type_SelectedItem { get { if (_Target_Model_Type_SelectedItem == null) { _Target_Model_Type_SelectedItem = string.Empty; } return _Target_Model_Type_SelectedItem; } set { _Target_Model_Type_SelectedItem = value; OnPropertyChanged(() => Target_Model_Type_SelectedItem); } }

        private string _Source_Case_SelectedItem;
        public string Source_Case_SelectedItem { get { if (_Source_Case_SelectedItem == null) { _Source_Case_SelectedItem = string.Empty; } return _Source_Case_SelectedItem; } set { _Source_Case_SelectedItem = value; OnPropertyChanged(() => Source_Case_SelectedItem); } }

        private string _Target_Case_SelectedItem;
        public string Target_Case_SelectedItem { get { if (_Target_Case_SelectedItem == null) { _Target_Case_SelectedItem = string.Empty; } return _Target_Case_SelectedItem; } set { _Target_Case_SelectedItem = value; OnPropertyChanged(() => Target_Case_SelectedItem); } }

        private string _Source_Value_Case_SelectedItem;
        public string Source_Value_Case_SelectedItem { get { if (_Source_Value_Case_SelectedItem == null) { _Source_Value_Case_SelectedItem = string.Empty; } return _Source_Value_Case_SelectedItem; } set { _Source_Value_Case_SelectedItem = value; OnPropertyChanged(() => Source_Value_Case_SelectedItem); } }

        private string _Target_Value_Case_SelectedItem;
        public string Target_Value_Case_SelectedItem { get { if (_Target_Value_Case_SelectedItem == null) { _Target_Value_Case_SelectedItem = string.Empty; } return _Target_Value_Case_SelectedItem; } set { _Target_Value_Case_SelectedItem = value; OnPropertyChanged(() => Target_Value_Case_SelectedItem); } }

        private string _Source_DB_Model_UI;
        public string Source_DB_Model_UI { get { if (_Source_DB_Model_UI == null) { _Source_DB_Model_UI = string.Empty; } return _Source_DB_Model_UI; } set { _Source_DB_Model_UI = value; OnPropertyChanged(() => Source_DB_Model_UI); } }

        private string _Target_DB_Model_UI;
        public string Target_DB_Model_UI { get { if (_Target_DB_Model_UI == null) { _Target_DB_Model_UI = string.Empty; } return _Target_DB_Model_UI; } set { _Target_DB_Model_UI = value; OnPropertyChanged(() => Target_DB_Model_UI); } }

        private string _TargetChangeCredentials;
        /// <summary>
        /// These are plain strings: this code puts no limit on their values, and an unset one reads
        /// as empty.
        /// </summary>
        public string TargetChangeCredentials { get { if (_TargetChangeCredentials == null) { _TargetChangeCredentials = string.Empty; } return _TargetChangeCredentials; } set { _TargetChangeCredentials = value; OnPropertyChanged(() => TargetChangeCredentials); } }

        private string _TargetQueryType;
        public string TargetQueryType { get { if (_TargetQueryType == null) { _TargetQueryType = string.Empty; } return _TargetQueryType; } set { _TargetQueryType = value; OnPropertyChanged(() => TargetQueryType); } }

        private string _txtWaterMarkSource;
        public string txtWaterMarkSource { get { if (_txtWaterMarkSource == null) { _txtWaterMarkSource = string.Empty; } return _txtWaterMarkSource; } set { _txtWaterMarkSource = value; OnPropertyChanged(() => txtWaterMarkSource); } }

        private string _txtWaterMarkTarget;
        public string txtWaterMarkTarget { get { if (_txtWaterMarkTarget == null) { _txtWaterMarkTarget = string.Empty; } return _txtWaterMarkTarget; } set { _txtWaterMarkTarget = value; OnPropertyChanged(() => txtWaterMarkTarget); } }

        private string _Source_Type;
        public string Source_Type { get { if (_Source_Type == null) { _Source_Type = string.Empty; } return _Source_Type; } set { _Source_Type = value; OnPropertyChanged(() => Source_Type); } }

        private string _Target_Type;
        public string Target_Type { get { if (_Target_Type == null) { _Target_Type = string.Empty; } return _Target_Type; } set { _Target_Type = value; OnPropertyChanged(() => Target_Type); } }

        private string _SourceUniqueId;
        /// <summary>
        /// Both ids read as empty until set; nothing here checks that they differ or are unique.
        /// </summary>
        public string SourceUniqueId { get { if (_SourceUniqueId == null) { _SourceUniqueId = string.Empty; } return _SourceUniqueId; } set { _SourceUniqueId = value; OnPropertyChanged(() => SourceUniqueId); } }

        private string _TargetUniqueId;
        public string TargetUniqueId { get { if (_TargetUniqueId == null) { _TargetUniqueId = string.Empty; } return _TargetUniqueId; } set { _TargetUniqueId = value; OnPropertyChanged(() => TargetUniqueId); } }

        private string _Source_Connection_Name;
        public string Source_Connection_Name { get { if (_Source_Connection_Name == null) { _Source_Connection_Name = string.Empty; } return _Source_Connection_Name; } set { _Source_Connection_Name = value; OnPropertyChanged(() => Source_Connection_Name); } }

        private string _Target_Connection_Name;
        public string Target_Connection_Name { get { if (_Target_Connection_Name == null) { _Target_Connection_Name = string.Empty; } return _Target_Connection_Name; } set { _Target_Connection_Name = value; OnPropertyChanged(() => Target_Connection_Name); } }

        private string _Source_Report_Name;
        public string Source_Report_Name { get { if (_Source_Report_Name == null) { _Source_Report_Name = string.Empty; } return _Source_Report_Name; } set { _Source_Report_Name = value; OnPropertyChanged(() => Source_Report_Name); } }

        private string _Target_Report_Name;
        public string Target_Report_Name { get { if (_Target_Report_Name == null) { _Target_Report_Name = string.Empty; } return _Target_Report_Name; } set { _Target_Report_Name = value; OnPropertyChanged(() => Target_Report_Name); } }

        private string _Source_Page_Name;
        public string Source_Page_Name { get { if (_Source_Page_Name == null) { _Source_Page_Name = string.Empty; } return _Source_Page_Name; } set { _Source_Page_Name = value; OnPropertyChanged(() => Source_Page_Name); } }

        private string _Source_View_Name;
        public string Source_View_Name { get { if (_Source_View_Name == null) { _Source_View_Name = string.Empty; } return _Source_View_Name; } set { _Source_View_Name = value; OnPropertyChanged(() => Source_View_Name); } }

        private string _Target_Viewer_Path;
        /// <summary>
        /// The path is empty until set, and the property does not check that it exists.
        /// </summary>
        public string Target_Viewer_Path { get { if (_Target_Viewer_Path == null) { _Target_Viewer_Path = string.Empty; } return _Target_Viewer_Path; } set { _Target_Viewer_Path = value; OnPropertyChanged(() => Target_Viewer_Path); } }

        private string _ActivePage;
        public string ActivePage { get { if (_ActivePage == null) { _ActivePage = string.Empty; } return _ActivePage; } set { _ActivePage = value; OnPropertyChanged(() => ActivePage); } }

        private string _Source_PdfStatus;
        public string Source_PdfStatus { get { if (_Source_PdfStatus == null) { _Source_PdfStatus = string.Empty; } return _Source_PdfStatus; } set { _Source_PdfStatus = value; OnPropertyChanged(() => Source_PdfStatus); } }

        private string _Query;
        /// <summary>
        /// The query is stored as given, without being parsed or checked here, and an unset query
        /// reads as empty.
        /// </summary>
        public string Query { get { if (_Query == null) { _Query = string.Empty; } return _Query; } set { _Query = value; OnPropertyChanged(() => Query); } }

        /// <summary>
        /// This and the other bool properties start false, the default for bool, and raise a notice
        /// on every set, including one that repeats the current value.
        /// </summary>
        private bool _IsShowSortable;
        public bool IsShowSortable { get { return _IsShowSortable; } set { _IsShowSortable = value; OnPropertyChanged(() => IsShowSortable); } }

        private bool _Is_hide_disable;
        public bool Is_hide_disable { get { return _Is_hide_disable; } set { _Is_hide_disable = value; OnPropertyChanged(() => Is_hide_disable); } }

        private bool _Is_SubscriptionEnabled;
        public bool Is_SubscriptionEnabled { get { return _Is_SubscriptionEnabled; } set { _Is_SubscriptionEnabled = value; OnPropertyChanged(() => Is_SubscriptionEnabled); } }

        private bool _LineSelected;
        public bool LineSelected { get { return _LineSelected; } set { _LineSelected = value; OnPropertyChanged(() => LineSelected); } }

        private bool _Is_Bar_Chart;
        public bool Is_Bar_Chart { get { return _Is_Bar_Chart; } set { _Is_Bar_Chart = value; OnPropertyChanged(() => Is_Bar_Chart); } }

        private bool _Is_Common_Parameters;
        public bool Is_Common_Parameters { get { return _Is_Common_Parameters; } set { _Is_Common_Parameters = value; OnPropertyChanged(() => Is_Common_Parameters); } }

        /// <summary>
        /// The close flag, the pause flag and Target_Viewer_isVisible are separate fields; setting
        /// one does not clear or change the others.
        /// </summary>
        private bool _Target_Viewer_isCloseCommand;
        public bool Target_Viewer_isCloseCommand { get { return _Target_Viewer_isCloseCommand; } set { _Target_Viewer_isCloseCommand = value; OnPropertyChanged(() => Target_Viewer_isCloseCommand); } }

        private bool _Target_Viewer_isPauseCommand;
        public bool Target_Viewer_isPauseCommand { get { return _Target_Viewer_isPauseCommand; } set { _Target_Viewer_isPauseCommand = value; OnPropertyChanged(() => Target_Viewer_isPauseCommand); } }

        private bool _Target_Viewer_isVisible;
        public bool Target_Viewer_isVisible { get { return _Target_Viewer_isVisible; } set { _Target_Viewer_isVisible = value; OnPropertyChanged(() => Target_Viewer_isVisible); } }

        private bool _Target_isPower;
        public bool Target_isPower { get { return _Target_isPower; } set { _Target_isPower = value; OnPropertyChanged(() => Target_isPower); } }

        /// <summary>
        /// _IsEnabled is the only field here with an initializer, so IsEnabled reads true until
        /// something sets it false.
        /// </summary>
        private bool _IsEnabled = true;
        public bool IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; OnPropertyChanged(() => IsEnabled); } }

        private bool _RunningIndicator;
        public bool RunningIndicator { get { return _RunningIndicator; } set { _RunningIndicator = value; OnPropertyChanged(() => RunningIndicator); } }

        private BIModel _BIConn_Source;
        /// <summary>
        /// The source and target BI models are held in separate fields and stay null until set.
        /// </summary>
        public BIModel BIConn_Source { get { return _BIConn_Source; } set { _BIConn_Source = value; OnPropertyChanged(() => BIConn_Source); } }

        private BIModel _BIConn_Target;
        public BIModel BIConn_Target { get { return _BIConn_Target; } set { _BIConn_Target = value; OnPropertyChanged(() => BIConn_Target); } }

        private BIModel _Source_BICONN_ID;
        /// <summary>
        /// This holds a BIModel in its own field, apart from BIConn_Source, and nothing here keeps
        /// the two in step.
        /// </summary>
        public BIModel Source_BICONN_ID { get { return _Source_BICONN_ID; } set { _Source_BICONN_ID = value; OnPropertyChanged(() => Source_BICONN_ID); } }

        private BIModel _Target_BICONN_ID;
        public BIModel Target_BICONN_ID { get { return _Target_BICONN_ID; } set { _Target_BICONN_ID = value; OnPropertyChanged(() => Target_BICONN_ID); } }

        private TestPlan _Target_Test_Plan;
        /// <summary>
        /// This is typed as TestPlan, while Target_Test_Plan_Ref takes any object; the two are
        /// stored apart, and setting one does not set the other.
        /// </summary>
        public TestPlan Target_Test_Plan { get { return _Target_Test_Plan; } set { _Target_Test_Plan = value; OnPropertyChanged(() => Target_Test_Plan); } }

        private object _Target_Test_Plan_Ref;
        /// <summary>
        /// Typed as object, it accepts any value, so readers must cast it to the type they expect.
        /// </summary>
        public object Target_Test_Plan_Ref { get { return _Target_Test_Plan_Ref; } set { _Target_Test_Plan_Ref = value; OnPropertyChanged(() => Target_Test_Plan_Ref); } }

        private object _MetaData_source;
        /// <summary>
        /// Like Target_Test_Plan_Ref, the metadata properties are typed as object, and any value,
        /// including null, is stored and notified.
        /// </summary>
        public object MetaData_source { get { return _MetaData_source; } set { _MetaData_source = value; OnPropertyChanged(() => MetaData_source); } }

        private object _MetaData_Target;
        public object MetaData_Target { get { return _MetaData_Target; } set { _MetaData_Target = value; OnPropertyChanged(() => MetaData_Target); } }

        private Visibility _SourceResultsVisibility;
        /// <summary>
        /// Visibility's zero value is Visible, so both result areas and the viewer panel start
        /// Visible until a setter hides them.
        /// </summary>
        public Visibility SourceResultsVisibility { get { return _SourceResultsVisibility; } set { _SourceResultsVisibility = value; OnPropertyChanged(() => SourceResultsVisibility); } }

        private Visibility _TargetResultsVisibility;
        public Visibility TargetResultsVisibility { get { return _TargetResultsVisibility; } set { _TargetResultsVisibility = value; OnPropertyChanged(() => TargetResultsVisibility); } }

        /// <summary>
        /// This Visibility is a separate field from the bool Target_Viewer_isVisible; setting one
        /// does not change the other.
        /// </summary>
        private Visibility _Target_Viewer_isPanelVisible;
        public Visibility Target_Viewer_isPanelVisible { get { return _Target_Viewer_isPanelVisible; } set { _Target_Viewer_isPanelVisible = value; OnPropertyChanged(() => Target_Viewer_isPanelVisible); } }

        private NetworkCredential _ProxyConnection;
        /// <summary>
        /// The credential starts null and this code never creates one, so readers must handle its
        /// absence.
        /// </summary>
        public NetworkCredential ProxyConnection { get { return _ProxyConnection; } set { _ProxyConnection = value; OnPropertyChanged(() => ProxyConnection); } }

        /// <summary>
        /// The browser callback of the source side: a browser handed over by the pool becomes the
        /// side's browser and is passed on to the pool callback.
        /// </summary>
        public void Source_PostMessage(CustomDelegateArgs args)
        {
            // The method acts only on a request whose Name is "browser", compared
            // case-insensitively with the invariant culture so that "Browser" also matches, and
            // whose Data is not null. Any other call, including a null args, returns without
            // changing anything.
            if (args != null && args.Type == CustomEventArgType.Request && args.Data != null && "browser".Equals(args.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                // The browser is stored before the pool is told, so a pool callback that reads
                // Source_BrowserControl sees the new browser. This assignment replaces any earlier
                // browser of the source side.
                Source_BrowserControl = args.Data;
                // The pool gets this test case's Name, TestCaseId and TestplanId, not the incoming
                // args' Name, with Action "Add". When BrowserPoolDelegate is null, the ?. skips
                // the call and only the stored browser changes.
                BrowserPoolDelegate?.Invoke(new CustomDelegateArgs() { Name = Name, Data = args.Data, Action = "Add", Type = CustomEventArgType.Request, Id = TestCaseId, PlanId = TestplanId });
            }
        }

        /// <summary>
        /// The browser callback of the target side, as Source_PostMessage for the source side.
        /// </summary>
        public void Target_PostMessage(CustomDelegateArgs args)
        {
            // This is the same filter as in Source_PostMessage: both sides accept only a non-null
            // request named "browser" in any case.
            if (args != null && args.Type == CustomEventArgType.Request && args.Data != null && "browser".Equals(args.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                // Only the target field is written, so a browser handed to one side never replaces
                // the other side's browser.
                Target_BrowserControl = args.Data;
                // The values sent to the pool match those sent for the source side, except for the
                // browser itself, so the pool cannot tell from them which side the browser came
                // from.
                BrowserPoolDelegate?.Invoke(new CustomDelegateArgs() { Name = Name, Data = args.Data, Action = "Add", Type = CustomEventArgType.Request, Id = TestCaseId, PlanId = TestplanId });
            }
        }
    }
}
