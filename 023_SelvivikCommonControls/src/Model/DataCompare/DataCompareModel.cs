/*
 * Holds the settings, loaded data and status of one data-compare test case as one bindable object.
 * Each property stores its backing field and then raises a change notification through the base
 * class's OnPropertyChanged, so bound views refresh on every assignment, even when the new value
 * equals the old one. Most string getters turn a null field into string.Empty and keep it, so
 * readers see "" rather than null. IsEqualTo, in another part of this partial class, compares
 * several of these strings. Dispose closes both browser controls and both data tables, then clears
 * the loaded data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>
    /// One data-compare test case: the source and target connections, the reports or queries that
    /// give each side's data, the column mappings, the settings and the data and status of the last load.
    /// </summary>
    public partial class DataCompareModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Leaves every field at its default: numbers at zero, flags false, enums at their zero
        /// value, nullable ids and times null. Only fields with initializers, such as the
        /// collections, Settings and the two user-and-role objects, start out non-null.
        /// </summary>
        public DataCompareModel()
        {
        }

        /// <summary>
        /// A test case that keeps the folder of the executables it runs with.
        /// </summary>
        public DataCompareModel(string executable_Folder)
        {
            // Writes the backing field directly, so no change notification is raised while the
            // object is being built. A null argument still reads back as an empty string through
            // Executable_Folder.
            _Executable_Folder = executable_Folder;
        }

        /// <summary>
        /// Where a side's data comes from.
        /// </summary>
        public enum DatasourceEnum
        {
            /// <summary>
            /// This is the only member, so it is the value Source_Model and Target_Model hold on
            /// every new instance until an integer is cast into the enum.
            /// </summary>
            Page
        }

        /// <summary>
        /// Which sides of the test case the reports or dashboards are chosen for.
        /// </summary>
        public enum Data_Source
        {
            /// <summary>
            /// This is the only member, so DashboardsOrReports starts as this value and no other
            /// named value can be assigned to it.
            /// </summary>
            Main_Source_Target
        }

        /// <summary>
        /// Like every property below, the setter notifies unconditionally, so assigning the same
        /// number again still makes bound views refresh.
        /// </summary>
        private int _Id;
        public int Id { get { return _Id; } set { _Id = value; OnPropertyChanged(() => Id); } }

        /// <summary>
        /// Starts at zero and takes any int assigned to it; the setter does no range check and
        /// derives nothing from it.
        /// </summary>
        private int _Report_Count;
        public int Report_Count { get { return _Report_Count; } set { _Report_Count = value; OnPropertyChanged(() => Report_Count); } }

        /// <summary>
        /// The collection is created with the instance, so lines can be added at once, and each add
        /// or remove notifies through the collection itself. Replacing the whole collection goes
        /// through the setter instead, and bindings then follow the new instance. The setter
        /// accepts null, and the getter then returns null, because unlike the strings it has no
        /// fallback.
        /// </summary>
        private ObservableCollection<string> _Message_window = new ObservableCollection<string>();
        public ObservableCollection<string> Message_window { get { return _Message_window; } set { _Message_window = value; OnPropertyChanged(() => Message_window); } }

        /// <summary>
        /// Starts at the zero value of BISoftware until a caller assigns one.
        /// </summary>
        private BISoftware _Type;
        public BISoftware Type { get { return _Type; } set { _Type = value; OnPropertyChanged(() => Type); } }

        /// <summary>
        /// Zero until assigned; nothing here checks that it names an existing plan.
        /// </summary>
        private int _TestplanId;
        public int TestplanId { get { return _TestplanId; } set { _TestplanId = value; OnPropertyChanged(() => TestplanId); } }

        private string _TestplanName;
        /// <summary>
        /// When the getter finds null, it stores string.Empty in the field without raising a
        /// notification, so later reads return the same empty string. Assigning null resets the
        /// field to null, but the next read replaces it again.
        /// </summary>
        public string TestplanName { get { if (_TestplanName == null) { _TestplanName = string.Empty; } return _TestplanName; } set { _TestplanName = value; OnPropertyChanged(() => TestplanName); } }

        private string _TestcaseName;
        public string TestcaseName { get { if (_TestcaseName == null) { _TestcaseName = string.Empty; } return _TestcaseName; } set { _TestcaseName = value; OnPropertyChanged(() => TestcaseName); } }

        /// <summary>
        /// Both connection-name strings follow the same null-to-empty rule, so a consumer can
        /// compare or join them without a null check.
        /// </summary>
        private string _BIConnectionName1;
        public string BIConnectionName1 { get { if (_BIConnectionName1 == null) { _BIConnectionName1 = string.Empty; } return _BIConnectionName1; } set { _BIConnectionName1 = value; OnPropertyChanged(() => BIConnectionName1); } }

        private string _BIConnectionName2;
        public string BIConnectionName2 { get { if (_BIConnectionName2 == null) { _BIConnectionName2 = string.Empty; } return _BIConnectionName2; } set { _BIConnectionName2 = value; OnPropertyChanged(() => BIConnectionName2); } }

        /// <summary>
        /// DatasourceEnum declares only Page, so this holds Page unless an integer is cast into it,
        /// yet the setter still notifies on each assignment.
        /// </summary>
        private DatasourceEnum _Source_Model;
        public DatasourceEnum Source_Model { get { return _Source_Model; } set { _Source_Model = value; OnPropertyChanged(() => Source_Model); } }

        private DatasourceEnum _Target_Model;
        public DatasourceEnum Target_Model { get { return _Target_Model; } set { _Target_Model = value; OnPropertyChanged(() => Target_Model); } }

        /// <summary>
        /// Holds the single Data_Source member by default, and the setter notifies like the others.
        /// </summary>
        private Data_Source _DashboardsOrReports;
        public Data_Source DashboardsOrReports { get { return _DashboardsOrReports; } set { _DashboardsOrReports = value; OnPropertyChanged(() => DashboardsOrReports); } }

        /// <summary>
        /// Empty by default through the getter's fallback, so an unset identifier and an empty one
        /// cannot be told apart by reading.
        /// </summary>
        private string _Source_CUID;
        public string Source_CUID { get { if (_Source_CUID == null) { _Source_CUID = string.Empty; } return _Source_CUID; } set { _Source_CUID = value; OnPropertyChanged(() => Source_CUID); } }

        private string _Target_CUID;
        public string Target_CUID { get { if (_Target_CUID == null) { _Target_CUID = string.Empty; } return _Target_CUID; } set { _Target_CUID = value; OnPropertyChanged(() => Target_CUID); } }

        /// <summary>
        /// Read through the null-to-empty getter, so a caller that tests for "not set" should test
        /// for an empty string, not for null.
        /// </summary>
        private string _Navigation_Url_One;
        public string Navigation_Url_One { get { if (_Navigation_Url_One == null) { _Navigation_Url_One = string.Empty; } return _Navigation_Url_One; } set { _Navigation_Url_One = value; OnPropertyChanged(() => Navigation_Url_One); } }

        /// <summary>
        /// False on a new instance; no setter here changes it as a side effect.
        /// </summary>
        private bool _Is_External;
        public bool Is_External { get { return _Is_External; } set { _Is_External = value; OnPropertyChanged(() => Is_External); } }

        /// <summary>
        /// Only a flag that bound views can read; this class itself does not block edits to
        /// TestcaseName when it is true.
        /// </summary>
        private bool _Istestcasename_readonly;
        public bool Istestcasename_readonly { get { return _Istestcasename_readonly; } set { _Istestcasename_readonly = value; OnPropertyChanged(() => Istestcasename_readonly); } }

        /// <summary>
        /// False by default; nothing in this class ties it to Navigation_Url_One.
        /// </summary>
        private bool _Iswebservice_url_one;
        public bool Iswebservice_url_one { get { return _Iswebservice_url_one; } set { _Iswebservice_url_one = value; OnPropertyChanged(() => Iswebservice_url_one); } }

        /// <summary>
        /// The source and target strings in this pair are independent, and each follows the
        /// null-to-empty rule.
        /// </summary>
        private string _Source_Tab_Ws_Name;
        public string Source_Tab_Ws_Name { get { if (_Source_Tab_Ws_Name == null) { _Source_Tab_Ws_Name = string.Empty; } return _Source_Tab_Ws_Name; } set { _Source_Tab_Ws_Name = value; OnPropertyChanged(() => Source_Tab_Ws_Name); } }

        private string _Target_Tab_Ws_Name;
        public string Target_Tab_Ws_Name { get { if (_Target_Tab_Ws_Name == null) { _Target_Tab_Ws_Name = string.Empty; } return _Target_Tab_Ws_Name; } set { _Target_Tab_Ws_Name = value; OnPropertyChanged(() => Target_Tab_Ws_Name); } }

        /// <summary>
        /// Bookmark ids start empty. Setting one side does not touch the other side's id, name or
        /// data.
        /// </summary>
        private string _SourceBookmark_Id;
        public string SourceBookmark_Id { get { if (_SourceBookmark_Id == null) { _SourceBookmark_Id = string.Empty; } return _SourceBookmark_Id; } set { _SourceBookmark_Id = value; OnPropertyChanged(() => SourceBookmark_Id); } }

        private string _TargetBookmark_Id;
        public string TargetBookmark_Id { get { if (_TargetBookmark_Id == null) { _TargetBookmark_Id = string.Empty; } return _TargetBookmark_Id; } set { _TargetBookmark_Id = value; OnPropertyChanged(() => TargetBookmark_Id); } }

        /// <summary>
        /// Model XML is kept as raw text; the class neither parses nor checks it, and an unset
        /// value reads as "".
        /// </summary>
        private string _Source_Model_Xml;
        public string Source_Model_Xml { get { if (_Source_Model_Xml == null) { _Source_Model_Xml = string.Empty; } return _Source_Model_Xml; } set { _Source_Model_Xml = value; OnPropertyChanged(() => Source_Model_Xml); } }

        private string _Target_Model_Xml;
        public string Target_Model_Xml { get { if (_Target_Model_Xml == null) { _Target_Model_Xml = string.Empty; } return _Target_Model_Xml; } set { _Target_Model_Xml = value; OnPropertyChanged(() => Target_Model_Xml); } }

        /// <summary>
        /// Unlike most strings here, this getter has no null-to-empty fallback, so it reads null
        /// until set, and readers must handle null.
        /// </summary>
        private string _Error_Message;
        public string Error_Message { get { return _Error_Message; } set { _Error_Message = value; OnPropertyChanged(() => Error_Message); } }

        /// <summary>
        /// No null-to-empty fallback, same as Error_Message, so null means nothing has been stored
        /// for this side.
        /// </summary>
        private string _Source_Data_String;
        public string Source_Data_String { get { return _Source_Data_String; } set { _Source_Data_String = value; OnPropertyChanged(() => Source_Data_String); } }

        private string _Target_Data_String;
        public string Target_Data_String { get { return _Target_Data_String; } set { _Target_Data_String = value; OnPropertyChanged(() => Target_Data_String); } }

        /// <summary>
        /// These are four PDF document sources, two per side. The setters do not dispose a document
        /// they replace, and Dispose does not touch any of the four.
        /// </summary>
        private Telerik.Windows.Documents.Fixed.PdfDocumentSource _Source_PDFDocument;
        public Telerik.Windows.Documents.Fixed.PdfDocumentSource Source_PDFDocument { get { return _Source_PDFDocument; } set { _Source_PDFDocument = value; OnPropertyChanged(() => Source_PDFDocument); } }

        private Telerik.Windows.Documents.Fixed.PdfDocumentSource _Target_PDFDocument;
        public Telerik.Windows.Documents.Fixed.PdfDocumentSource Target_PDFDocument { get { return _Target_PDFDocument; } set { _Target_PDFDocument = value; OnPropertyChanged(() => Target_PDFDocument); } }

        /// <summary>
        /// These temporary documents are separate from Source_PDFDocument and Target_PDFDocument,
        /// and assigning one does not change the other.
        /// </summary>
        private Telerik.Windows.Documents.Fixed.PdfDocumentSource _Source_Temp_PDFDocument;
        public Telerik.Windows.Documents.Fixed.PdfDocumentSource Source_Temp_PDFDocument { get { return _Source_Temp_PDFDocument; } set { _Source_Temp_PDFDocument = value; OnPropertyChanged(() => Source_Temp_PDFDocument); } }

        private Telerik.Windows.Documents.Fixed.PdfDocumentSource _Target_Temp_PDFDocument;
        public Telerik.Windows.Documents.Fixed.PdfDocumentSource Target_Temp_PDFDocument { get { return _Target_Temp_PDFDocument; } set { _Target_Temp_PDFDocument = value; OnPropertyChanged(() => Target_Temp_PDFDocument); } }

        /// <summary>
        /// Filled by the one-argument constructor without a notification, while later assignments
        /// notify like any other property; a null value reads back as "".
        /// </summary>
        private string _Executable_Folder;
        public string Executable_Folder { get { if (_Executable_Folder == null) { _Executable_Folder = string.Empty; } return _Executable_Folder; } set { _Executable_Folder = value; OnPropertyChanged(() => Executable_Folder); } }

        /// <summary>
        /// Zero by default, so two new instances share ordinal 0 until callers number them.
        /// </summary>
        private int _Ordinal;
        public int Ordinal { get { return _Ordinal; } set { _Ordinal = value; OnPropertyChanged(() => Ordinal); } }

        /// <summary>
        /// IsEqualTo compares this id. For example, two instances with equal paths, queries and
        /// columns but ids 7 and 8 compare unequal.
        /// </summary>
        private int _TestCaseId;
        public int TestCaseId { get { return _TestCaseId; } set { _TestCaseId = value; OnPropertyChanged(() => TestCaseId); } }

        /// <summary>
        /// Separate from TestcaseName: the two strings are not linked, so setting one leaves the
        /// other as it was.
        /// </summary>
        private string _Name;
        public string Name { get { if (_Name == null) { _Name = string.Empty; } return _Name; } set { _Name = value; OnPropertyChanged(() => Name); } }

        private string _Description;
        public string Description { get { if (_Description == null) { _Description = string.Empty; } return _Description; } set { _Description = value; OnPropertyChanged(() => Description); } }

        /// <summary>
        /// Single message string, distinct from the Message_window collection and from
        /// Error_Message; it reads "" when unset.
        /// </summary>
        private string _Message;
        public string Message { get { if (_Message == null) { _Message = string.Empty; } return _Message; } set { _Message = value; OnPropertyChanged(() => Message); } }

        /// <summary>
        /// No setter in this class changes it, so edits to other properties leave it as it was
        /// until a caller sets it.
        /// </summary>
        private bool _IsDirty;
        public bool IsDirty { get { return _IsDirty; } set { _IsDirty = value; OnPropertyChanged(() => IsDirty); } }

        /// <summary>
        /// False on construction, including through the one-argument constructor.
        /// </summary>
        private bool _Is_New;
        public bool Is_New { get { return _Is_New; } set { _Is_New = value; OnPropertyChanged(() => Is_New); } }

        /// <summary>
        /// Plain selection flag for list bindings; setting it has no other effect here.
        /// </summary>
        private bool _IsSelected;
        public bool IsSelected { get { return _IsSelected; } set { _IsSelected = value; OnPropertyChanged(() => IsSelected); } }

        /// <summary>
        /// Both compare-type enums start at their zero value, and the class does not check that the
        /// two fit together.
        /// </summary>
        private DataCompareTypes _TC_Type;
        public DataCompareTypes TC_Type { get { return _TC_Type; } set { _TC_Type = value; OnPropertyChanged(() => TC_Type); } }

        private DataValidationTypes _Compare_Type;
        public DataValidationTypes Compare_Type { get { return _Compare_Type; } set { _Compare_Type = value; OnPropertyChanged(() => Compare_Type); } }

        /// <summary>
        /// There are three model-type values, one general and one per side. No code here keeps them
        /// in step with each other.
        /// </summary>
        private BIModelType _Model_type;
        public BIModelType Model_type { get { return _Model_type; } set { _Model_type = value; OnPropertyChanged(() => Model_type); } }

        private BIModelType _Source_ModelType;
        public BIModelType Source_ModelType { get { return _Source_ModelType; } set { _Source_ModelType = value; OnPropertyChanged(() => Source_ModelType); } }

        private BIModelType _Target_ModelType;
        public BIModelType Target_ModelType { get { return _Target_ModelType; } set { _Target_ModelType = value; OnPropertyChanged(() => Target_ModelType); } }

        /// <summary>
        /// The BI connections start null, so code reading them must allow for a test case that has
        /// no connection chosen yet.
        /// </summary>
        private BIModel _BICONN_ID_ONE;
        public BIModel BICONN_ID_ONE { get { return _BICONN_ID_ONE; } set { _BICONN_ID_ONE = value; OnPropertyChanged(() => BICONN_ID_ONE); } }

        private BIModel _BICONN_ID_TWO;
        public BIModel BICONN_ID_TWO { get { return _BICONN_ID_TWO; } set { _BICONN_ID_TWO = value; OnPropertyChanged(() => BICONN_ID_TWO); } }

        /// <summary>
        /// These database connections are separate from Source_DBCONN_ID and Target_DBCONN_ID in
        /// the target-report part; no code links the pairs, and those others raise no
        /// notifications.
        /// </summary>
        private DBModel _DBCONN_ID_ONE;
        public DBModel DBCONN_ID_ONE { get { return _DBCONN_ID_ONE; } set { _DBCONN_ID_ONE = value; OnPropertyChanged(() => DBCONN_ID_ONE); } }

        private DBModel _DBCONN_ID_TWO;
        public DBModel DBCONN_ID_TWO { get { return _DBCONN_ID_TWO; } set { _DBCONN_ID_TWO = value; OnPropertyChanged(() => DBCONN_ID_TWO); } }

        /// <summary>
        /// Created empty with the instance. Replacing a collection notifies through this setter,
        /// while changes inside it notify only if the collection type raises them.
        /// </summary>
        private BIModelCollection _UserCollection_One = new BIModelCollection();
        public BIModelCollection UserCollection_One { get { return _UserCollection_One; } set { _UserCollection_One = value; OnPropertyChanged(() => UserCollection_One); } }

        private BIModelCollection _UserCollection_Two = new BIModelCollection();
        public BIModelCollection UserCollection_Two { get { return _UserCollection_Two; } set { _UserCollection_Two = value; OnPropertyChanged(() => UserCollection_Two); } }

        /// <summary>
        /// Each side gets its own new UserandRoles, so changes to one side's object never appear on
        /// the other side.
        /// </summary>
        private UserandRoles _Source_UserandRoles = new UserandRoles();
        public UserandRoles Source_UserandRoles { get { return _Source_UserandRoles; } set { _Source_UserandRoles = value; OnPropertyChanged(() => Source_UserandRoles); } }

        private UserandRoles _Target_UserandRoles = new UserandRoles();
        public UserandRoles Target_UserandRoles { get { return _Target_UserandRoles; } set { _Target_UserandRoles = value; OnPropertyChanged(() => Target_UserandRoles); } }

        /// <summary>
        /// Nullable, so null means no id is held, and zero is a real value distinct from null.
        /// </summary>
        private int? _Source_Selected_SecurityModel_Id;
        public int? Source_Selected_SecurityModel_Id { get { return _Source_Selected_SecurityModel_Id; } set { _Source_Selected_SecurityModel_Id = value; OnPropertyChanged(() => Source_Selected_SecurityModel_Id); } }

        private int? _Target_Selected_SecurityModel_Id;
        public int? Target_Selected_SecurityModel_Id { get { return _Target_Selected_SecurityModel_Id; } set { _Target_Selected_SecurityModel_Id = value; OnPropertyChanged(() => Target_Selected_SecurityModel_Id); } }

        /// <summary>
        /// Reads "" when unset; the class applies no format itself.
        /// </summary>
        private string _DefaultFormat;
        public string DefaultFormat { get { if (_DefaultFormat == null) { _DefaultFormat = string.Empty; } return _DefaultFormat; } set { _DefaultFormat = value; OnPropertyChanged(() => DefaultFormat); } }

        /// <summary>
        /// IsEqualTo compares this path, and since the getter turns null into "", an instance whose
        /// path was set to null and one whose path is empty compare equal.
        /// </summary>
        private string _Source_Path;
        public string Source_Path { get { if (_Source_Path == null) { _Source_Path = string.Empty; } return _Source_Path; } set { _Source_Path = value; OnPropertyChanged(() => Source_Path); } }

        /// <summary>
        /// Compared by IsEqualTo together with Source_Path, so a change to either path makes two
        /// otherwise matching instances unequal.
        /// </summary>
        private string _Target_Path;
        public string Target_Path { get { if (_Target_Path == null) { _Target_Path = string.Empty; } return _Target_Path; } set { _Target_Path = value; OnPropertyChanged(() => Target_Path); } }

        private string _Source_Name;
        public string Source_Name { get { if (_Source_Name == null) { _Source_Name = string.Empty; } return _Source_Name; } set { _Source_Name = value; OnPropertyChanged(() => Source_Name); } }

        private string _Target_Name;
        public string Target_Name { get { if (_Target_Name == null) { _Target_Name = string.Empty; } return _Target_Name; } set { _Target_Name = value; OnPropertyChanged(() => Target_Name); } }

        /// <summary>
        /// Parameters are stored as a single string per side. The separate TableauParameter lists
        /// below are not derived from them.
        /// </summary>
        private string _Source_Parameters;
        public string Source_Parameters { get { if (_Source_Parameters == null) { _Source_Parameters = string.Empty; } return _Source_Parameters; } set { _Source_Parameters = value; OnPropertyChanged(() => Source_Parameters); } }

        private string _Target_Parameters;
        public string Target_Parameters { get { if (_Target_Parameters == null) { _Target_Parameters = string.Empty; } return _Target_Parameters; } set { _Target_Parameters = value; OnPropertyChanged(() => Target_Parameters); } }

        /// <summary>
        /// This pair is distinct from Source_CUID, Target_CUID and Target_REPORT_CUID, and no code
        /// here copies values between them.
        /// </summary>
        private string _Source_SAP_REPORT_CUID;
        public string Source_SAP_REPORT_CUID { get { if (_Source_SAP_REPORT_CUID == null) { _Source_SAP_REPORT_CUID = string.Empty; } return _Source_SAP_REPORT_CUID; } set { _Source_SAP_REPORT_CUID = value; OnPropertyChanged(() => Source_SAP_REPORT_CUID); } }

        private string _Target_SAP_REPORT_CUID;
        public string Target_SAP_REPORT_CUID { get { if (_Target_SAP_REPORT_CUID == null) { _Target_SAP_REPORT_CUID = string.Empty; } return _Target_SAP_REPORT_CUID; } set { _Target_SAP_REPORT_CUID = value; OnPropertyChanged(() => Target_SAP_REPORT_CUID); } }

        /// <summary>
        /// The project, workbook, view, worksheet and site ids below are independent strings per
        /// side, each reading "" when unset.
        /// </summary>
        private string _Source_Project_Id;
        public string Source_Project_Id { get { if (_Source_Project_Id == null) { _Source_Project_Id = string.Empty; } return _Source_Project_Id; } set { _Source_Project_Id = value; OnPropertyChanged(() => Source_Project_Id); } }

        private string _Target_Project_Id;
        public string Target_Project_Id { get { if (_Target_Project_Id == null) { _Target_Project_Id = string.Empty; } return _Target_Project_Id; } set { _Target_Project_Id = value; OnPropertyChanged(() => Target_Project_Id); } }

        private string _Source_Workbook_id;
        public string Source_Workbook_id { get { if (_Source_Workbook_id == null) { _Source_Workbook_id = string.Empty; } return _Source_Workbook_id; } set { _Source_Workbook_id = value; OnPropertyChanged(() => Source_Workbook_id); } }

        private string _Target_Workbook_id;
        public string Target_Workbook_id { get { if (_Target_Workbook_id == null) { _Target_Workbook_id = string.Empty; } return _Target_Workbook_id; } set { _Target_Workbook_id = value; OnPropertyChanged(() => Target_Workbook_id); } }

        private string _Source_View_id;
        public string Source_View_id { get { if (_Source_View_id == null) { _Source_View_id = string.Empty; } return _Source_View_id; } set { _Source_View_id = value; OnPropertyChanged(() => Source_View_id); } }

        private string _Target_View_id;
        public string Target_View_id { get { if (_Target_View_id == null) { _Target_View_id = string.Empty; } return _Target_View_id; } set { _Target_View_id = value; OnPropertyChanged(() => Target_View_id); } }

        private string _Source_worksheet_id;
        public string Source_worksheet_id { get { if (_Source_worksheet_id == null) { _Source_worksheet_id = string.Empty; } return _Source_worksheet_id; } set { _Source_worksheet_id = value; OnPropertyChanged(() => Source_worksheet_id); } }

        private string _Target_worksheet_id;
        public string Target_worksheet_id { get { if (_Target_worksheet_id == null) { _Target_worksheet_id = string.Empty; } return _Target_worksheet_id; } set { _Target_worksheet_id = value; OnPropertyChanged(() => Target_worksheet_id); } }

        private string _Source_SiteId;
        public string Source_SiteId { get { if (_Source_SiteId == null) { _Source_SiteId = string.Empty; } return _Source_SiteId; } set { _Source_SiteId = value; OnPropertyChanged(() => Source_SiteId); } }

        private string _Target_SiteId;
        public string Target_SiteId { get { if (_Target_SiteId == null) { _Target_SiteId = string.Empty; } return _Target_SiteId; } set { _Target_SiteId = value; OnPropertyChanged(() => Target_SiteId); } }

        /// <summary>
        /// Per-side user ids, also empty by default rather than null.
        /// </summary>
        private string _Source_Tab_User_id;
        public string Source_Tab_User_id { get { if (_Source_Tab_User_id == null) { _Source_Tab_User_id = string.Empty; } return _Source_Tab_User_id; } set { _Source_Tab_User_id = value; OnPropertyChanged(() => Source_Tab_User_id); } }

        private string _Target_Tab_User_id;
        public string Target_Tab_User_id { get { if (_Target_Tab_User_id == null) { _Target_Tab_User_id = string.Empty; } return _Target_Tab_User_id; } set { _Target_Tab_User_id = value; OnPropertyChanged(() => Target_Tab_User_id); } }

        /// <summary>
        /// Content URLs are stored as text and are not validated or combined with the site ids
        /// here.
        /// </summary>
        private string _Source_tableau_content_url;
        public string Source_tableau_content_url { get { if (_Source_tableau_content_url == null) { _Source_tableau_content_url = string.Empty; } return _Source_tableau_content_url; } set { _Source_tableau_content_url = value; OnPropertyChanged(() => Source_tableau_content_url); } }

        private string _Target_tableau_content_url;
        public string Target_tableau_content_url { get { if (_Target_tableau_content_url == null) { _Target_tableau_content_url = string.Empty; } return _Target_tableau_content_url; } set { _Target_tableau_content_url = value; OnPropertyChanged(() => Target_tableau_content_url); } }

        /// <summary>
        /// The dataset id and the Is_Dataset flag below are set independently; nothing forces an id
        /// to be present when the flag is true.
        /// </summary>
        private string _Source_DatasetId;
        public string Source_DatasetId { get { if (_Source_DatasetId == null) { _Source_DatasetId = string.Empty; } return _Source_DatasetId; } set { _Source_DatasetId = value; OnPropertyChanged(() => Source_DatasetId); } }

        private string _Target_DatasetId;
        public string Target_DatasetId { get { if (_Target_DatasetId == null) { _Target_DatasetId = string.Empty; } return _Target_DatasetId; } set { _Target_DatasetId = value; OnPropertyChanged(() => Target_DatasetId); } }

        private bool _Source_Is_Dataset;
        public bool Source_Is_Dataset { get { return _Source_Is_Dataset; } set { _Source_Is_Dataset = value; OnPropertyChanged(() => Source_Is_Dataset); } }

        private bool _Target_Is_Dataset;
        public bool Target_Is_Dataset { get { return _Target_Is_Dataset; } set { _Target_Is_Dataset = value; OnPropertyChanged(() => Target_Is_Dataset); } }

        /// <summary>
        /// All page names of one side live in one string, and the class does not split it.
        /// </summary>
        private string _Source_PageNames;
        public string Source_PageNames { get { if (_Source_PageNames == null) { _Source_PageNames = string.Empty; } return _Source_PageNames; } set { _Source_PageNames = value; OnPropertyChanged(() => Source_PageNames); } }

        private string _Target_PageNames;
        public string Target_PageNames { get { if (_Target_PageNames == null) { _Target_PageNames = string.Empty; } return _Target_PageNames; } set { _Target_PageNames = value; OnPropertyChanged(() => Target_PageNames); } }

        /// <summary>
        /// These multi-page flags are not derived from the PageNames strings, so callers must keep
        /// the two consistent.
        /// </summary>
        private bool _Is_Source_MultiPage;
        public bool Is_Source_MultiPage { get { return _Is_Source_MultiPage; } set { _Is_Source_MultiPage = value; OnPropertyChanged(() => Is_Source_MultiPage); } }

        private bool _Is_Target_MultiPage;
        public bool Is_Target_MultiPage { get { return _Is_Target_MultiPage; } set { _Is_Target_MultiPage = value; OnPropertyChanged(() => Is_Target_MultiPage); } }

        private string _Source_Dashboard;
        public string Source_Dashboard { get { if (_Source_Dashboard == null) { _Source_Dashboard = string.Empty; } return _Source_Dashboard; } set { _Source_Dashboard = value; OnPropertyChanged(() => Source_Dashboard); } }

        private string _Target_Dashboard;
        public string Target_Dashboard { get { if (_Target_Dashboard == null) { _Target_Dashboard = string.Empty; } return _Target_Dashboard; } set { _Target_Dashboard = value; OnPropertyChanged(() => Target_Dashboard); } }

        /// <summary>
        /// Bookmark data, name and id per side are three separate strings with no link kept between
        /// them.
        /// </summary>
        private string _SourceBookmarkData;
        public string SourceBookmarkData { get { if (_SourceBookmarkData == null) { _SourceBookmarkData = string.Empty; } return _SourceBookmarkData; } set { _SourceBookmarkData = value; OnPropertyChanged(() => SourceBookmarkData); } }

        private string _TargetBookmarkData;
        public string TargetBookmarkData { get { if (_TargetBookmarkData == null) { _TargetBookmarkData = string.Empty; } return _TargetBookmarkData; } set { _TargetBookmarkData = value; OnPropertyChanged(() => TargetBookmarkData); } }

        private string _SourceBookmark_Name;
        public string SourceBookmark_Name { get { if (_SourceBookmark_Name == null) { _SourceBookmark_Name = string.Empty; } return _SourceBookmark_Name; } set { _SourceBookmark_Name = value; OnPropertyChanged(() => SourceBookmark_Name); } }

        private string _TargetBookmark_Name;
        public string TargetBookmark_Name { get { if (_TargetBookmark_Name == null) { _TargetBookmark_Name = string.Empty; } return _TargetBookmark_Name; } set { _TargetBookmark_Name = value; OnPropertyChanged(() => TargetBookmark_Name); } }

        /// <summary>
        /// Coordinates are stored as text and are not parsed here.
        /// </summary>
        private string _Source_Coordinates;
        public string Source_Coordinates { get { if (_Source_Coordinates == null) { _Source_Coordinates = string.Empty; } return _Source_Coordinates; } set { _Source_Coordinates = value; OnPropertyChanged(() => Source_Coordinates); } }

        private string _Target_Coordinates;
        public string Target_Coordinates { get { if (_Target_Coordinates == null) { _Target_Coordinates = string.Empty; } return _Target_Coordinates; } set { _Target_Coordinates = value; OnPropertyChanged(() => Target_Coordinates); } }

        /// <summary>
        /// Extensions are stored as given, with no leading dot added or removed.
        /// </summary>
        private string _Source_FileExtension;
        public string Source_FileExtension { get { if (_Source_FileExtension == null) { _Source_FileExtension = string.Empty; } return _Source_FileExtension; } set { _Source_FileExtension = value; OnPropertyChanged(() => Source_FileExtension); } }

        private string _Target_FileExtension;
        public string Target_FileExtension { get { if (_Target_FileExtension == null) { _Target_FileExtension = string.Empty; } return _Target_FileExtension; } set { _Target_FileExtension = value; OnPropertyChanged(() => Target_FileExtension); } }

        /// <summary>
        /// Only the source side has a report type string in this class; no target counterpart is
        /// declared.
        /// </summary>
        private string _Source_Report_Type;
        public string Source_Report_Type { get { if (_Source_Report_Type == null) { _Source_Report_Type = string.Empty; } return _Source_Report_Type; } set { _Source_Report_Type = value; OnPropertyChanged(() => Source_Report_Type); } }

        /// <summary>
        /// Each list is created empty with the instance, so callers can add to it at once.
        /// Assigning null through the setter leaves the getter returning null.
        /// </summary>
        private List<TableauParameter> _SourceParametersCollection = new List<TableauParameter>();
        public List<TableauParameter> SourceParametersCollection { get { return _SourceParametersCollection; } set { _SourceParametersCollection = value; OnPropertyChanged(() => SourceParametersCollection); } }

        private List<TableauParameter> _TargetParametersCollection = new List<TableauParameter>();
        public List<TableauParameter> TargetParametersCollection { get { return _TargetParametersCollection; } set { _TargetParametersCollection = value; OnPropertyChanged(() => TargetParametersCollection); } }

        /// <summary>
        /// The builder text and the query text below are separate strings, and setting one does not
        /// regenerate the other.
        /// </summary>
        private string _Source_Query_Builder;
        public string Source_Query_Builder { get { if (_Source_Query_Builder == null) { _Source_Query_Builder = string.Empty; } return _Source_Query_Builder; } set { _Source_Query_Builder = value; OnPropertyChanged(() => Source_Query_Builder); } }

        private string _Target_Query_Builder;
        public string Target_Query_Builder { get { if (_Target_Query_Builder == null) { _Target_Query_Builder = string.Empty; } return _Target_Query_Builder; } set { _Target_Query_Builder = value; OnPropertyChanged(() => Target_Query_Builder); } }

        /// <summary>
        /// IsEqualTo compares both queries, so editing either query text makes the instance unequal
        /// to a copy taken before the edit.
        /// </summary>
        private string _Source_Query;
        public string Source_Query { get { if (_Source_Query == null) { _Source_Query = string.Empty; } return _Source_Query; } set { _Source_Query = value; OnPropertyChanged(() => Source_Query); } }

        private string _Target_Query;
        public string Target_Query { get { if (_Target_Query == null) { _Target_Query = string.Empty; } return _Target_Query; } set { _Target_Query = value; OnPropertyChanged(() => Target_Query); } }

        /// <summary>
        /// No query setter sets this flag, so whoever changes Source_Query or Target_Query decides
        /// whether to raise it.
        /// </summary>
        private bool _Is_queryChanged;
        public bool Is_queryChanged { get { return _Is_queryChanged; } set { _Is_queryChanged = value; OnPropertyChanged(() => Is_queryChanged); } }

        /// <summary>
        /// Table names start empty. The _Old variants further down are separate fields, and
        /// assigning a name here does not copy the previous one into them.
        /// </summary>
        private string _Source_Table_Name;
        public string Source_Table_Name { get { if (_Source_Table_Name == null) { _Source_Table_Name = string.Empty; } return _Source_Table_Name; } set { _Source_Table_Name = value; OnPropertyChanged(() => Source_Table_Name); } }

        private string _Target_Table_Name;
        public string Target_Table_Name { get { if (_Target_Table_Name == null) { _Target_Table_Name = string.Empty; } return _Target_Table_Name; } set { _Target_Table_Name = value; OnPropertyChanged(() => Target_Table_Name); } }

        /// <summary>
        /// DDL text is stored as given and is not run or checked here.
        /// </summary>
        private string _Source_DDL;
        public string Source_DDL { get { if (_Source_DDL == null) { _Source_DDL = string.Empty; } return _Source_DDL; } set { _Source_DDL = value; OnPropertyChanged(() => Source_DDL); } }

        private string _Target_DDL;
        public string Target_DDL { get { if (_Target_DDL == null) { _Target_DDL = string.Empty; } return _Target_DDL; } set { _Target_DDL = value; OnPropertyChanged(() => Target_DDL); } }

        /// <summary>
        /// Source_Mapping_Fields returns this value, and IsEqualTo compares it. For example, with
        /// "A,B" here, Source_Mapping_Fields reads "A,B", and changing it to "A" makes IsEqualTo
        /// false against the old copy.
        /// </summary>
        private string _Source_Columns;
        public string Source_Columns { get { if (_Source_Columns == null) { _Source_Columns = string.Empty; } return _Source_Columns; } set { _Source_Columns = value; OnPropertyChanged(() => Source_Columns); } }

        /// <summary>
        /// Read by Target_Mapping_Fields and compared by IsEqualTo in the same way as
        /// Source_Columns.
        /// </summary>
        private string _Target_Columns;
        public string Target_Columns { get { if (_Target_Columns == null) { _Target_Columns = string.Empty; } return _Target_Columns; } set { _Target_Columns = value; OnPropertyChanged(() => Target_Columns); } }

        /// <summary>
        /// Separate column strings that IsEqualTo does not compare, so two test cases can differ
        /// here and still compare equal.
        /// </summary>
        private string _Source_Columns_Main;
        public string Source_Columns_Main { get { if (_Source_Columns_Main == null) { _Source_Columns_Main = string.Empty; } return _Source_Columns_Main; } set { _Source_Columns_Main = value; OnPropertyChanged(() => Source_Columns_Main); } }

        private string _Target_Columns_Main;
        public string Target_Columns_Main { get { if (_Target_Columns_Main == null) { _Target_Columns_Main = string.Empty; } return _Target_Columns_Main; } set { _Target_Columns_Main = value; OnPropertyChanged(() => Target_Columns_Main); } }

        /// <summary>
        /// Separate from Source_Columns and Target_Columns. Nothing here copies the current columns
        /// into these before a change.
        /// </summary>
        private string _Source_Columns_old;
        public string Source_Columns_old { get { if (_Source_Columns_old == null) { _Source_Columns_old = string.Empty; } return _Source_Columns_old; } set { _Source_Columns_old = value; OnPropertyChanged(() => Source_Columns_old); } }

        private string _Target_Columns_Old;
        public string Target_Columns_Old { get { if (_Target_Columns_Old == null) { _Target_Columns_Old = string.Empty; } return _Target_Columns_Old; } set { _Target_Columns_Old = value; OnPropertyChanged(() => Target_Columns_Old); } }

        /// <summary>
        /// The mapping column collections start empty, one per side, and are independent of the
        /// column strings above.
        /// </summary>
        private MappingColumnCollection _Source_ColumnMapping_Col = new MappingColumnCollection();
        public MappingColumnCollection Source_ColumnMapping_Col { get { return _Source_ColumnMapping_Col; } set { _Source_ColumnMapping_Col = value; OnPropertyChanged(() => Source_ColumnMapping_Col); } }

        private MappingColumnCollection _Target_ColumnMapping_Col = new MappingColumnCollection();
        public MappingColumnCollection Target_ColumnMapping_Col { get { return _Target_ColumnMapping_Col; } set { _Target_ColumnMapping_Col = value; OnPropertyChanged(() => Target_ColumnMapping_Col); } }

        /// <summary>
        /// These comparison query strings are stored as text and neither built nor run by this
        /// class.
        /// </summary>
        private string _Only_In_Src_Query;
        public string Only_In_Src_Query { get { if (_Only_In_Src_Query == null) { _Only_In_Src_Query = string.Empty; } return _Only_In_Src_Query; } set { _Only_In_Src_Query = value; OnPropertyChanged(() => Only_In_Src_Query); } }

        private string _Only_In_Target_Query;
        public string Only_In_Target_Query { get { if (_Only_In_Target_Query == null) { _Only_In_Target_Query = string.Empty; } return _Only_In_Target_Query; } set { _Only_In_Target_Query = value; OnPropertyChanged(() => Only_In_Target_Query); } }

        private string _Data_Diff_Query;
        public string Data_Diff_Query { get { if (_Data_Diff_Query == null) { _Data_Diff_Query = string.Empty; } return _Data_Diff_Query; } set { _Data_Diff_Query = value; OnPropertyChanged(() => Data_Diff_Query); } }

        private string _Matched_Data_Query;
        public string Matched_Data_Query { get { if (_Matched_Data_Query == null) { _Matched_Data_Query = string.Empty; } return _Matched_Data_Query; } set { _Matched_Data_Query = value; OnPropertyChanged(() => Matched_Data_Query); } }

        /// <summary>
        /// Duplicate-check queries per side, which read "" until a caller stores one.
        /// </summary>
        private string _DuplicateQuerySource;
        public string DuplicateQuerySource { get { if (_DuplicateQuerySource == null) { _DuplicateQuerySource = string.Empty; } return _DuplicateQuerySource; } set { _DuplicateQuerySource = value; OnPropertyChanged(() => DuplicateQuerySource); } }

        private string _DuplicateQueryTarget;
        public string DuplicateQueryTarget { get { if (_DuplicateQueryTarget == null) { _DuplicateQueryTarget = string.Empty; } return _DuplicateQueryTarget; } set { _DuplicateQueryTarget = value; OnPropertyChanged(() => DuplicateQueryTarget); } }

        /// <summary>
        /// Created with the instance, so Settings is non-null unless a caller assigns null.
        /// </summary>
        private DataCompareSettings _Settings = new DataCompareSettings();
        public DataCompareSettings Settings { get { return _Settings; } set { _Settings = value; OnPropertyChanged(() => Settings); } }

        /// <summary>
        /// Starts at the zero value of ResultDataType.
        /// </summary>
        private ResultDataType _Data_ResultSet;
        public ResultDataType Data_ResultSet { get { return _Data_ResultSet; } set { _Data_ResultSet = value; OnPropertyChanged(() => Data_ResultSet); } }

        /// <summary>
        /// Refresh flags per side, false by default and not reset by any code in this class.
        /// </summary>
        private bool _RefreshSourceReportData;
        public bool RefreshSourceReportData { get { return _RefreshSourceReportData; } set { _RefreshSourceReportData = value; OnPropertyChanged(() => RefreshSourceReportData); } }

        private bool _RefreshTargetReportData;
        public bool RefreshTargetReportData { get { return _RefreshTargetReportData; } set { _RefreshTargetReportData = value; OnPropertyChanged(() => RefreshTargetReportData); } }

        /// <summary>
        /// Dispose sets Source_Data and Target_Data to null through their setters, so bound views
        /// are notified.
        /// </summary>
        private byte[] _Source_Data;
        public byte[] Source_Data { get { return _Source_Data; } set { _Source_Data = value; OnPropertyChanged(() => Source_Data); } }

        private byte[] _Target_Data;
        public byte[] Target_Data { get { return _Target_Data; } set { _Target_Data = value; OnPropertyChanged(() => Target_Data); } }

        /// <summary>
        /// These byte arrays per side are stored by reference and not copied, so a caller that
        /// changes the array afterwards also changes what this property returns.
        /// </summary>
        private byte[] _Source_Excel_Data;
        public byte[] Source_Excel_Data { get { return _Source_Excel_Data; } set { _Source_Excel_Data = value; OnPropertyChanged(() => Source_Excel_Data); } }

        private byte[] _Target_Excel_Data;
        public byte[] Target_Excel_Data { get { return _Target_Excel_Data; } set { _Target_Excel_Data = value; OnPropertyChanged(() => Target_Excel_Data); } }

        /// <summary>
        /// Null until assigned, like every byte-array property here.
        /// </summary>
        private byte[] _SourceFiltersData;
        public byte[] SourceFiltersData { get { return _SourceFiltersData; } set { _SourceFiltersData = value; OnPropertyChanged(() => SourceFiltersData); } }

        private byte[] _TargetFiltersData;
        public byte[] TargetFiltersData { get { return _TargetFiltersData; } set { _TargetFiltersData = value; OnPropertyChanged(() => TargetFiltersData); } }

        private byte[] _SourceMarksData;
        public byte[] SourceMarksData { get { return _SourceMarksData; } set { _SourceMarksData = value; OnPropertyChanged(() => SourceMarksData); } }

        private byte[] _TargetMarksData;
        public byte[] TargetMarksData { get { return _TargetMarksData; } set { _TargetMarksData = value; OnPropertyChanged(() => TargetMarksData); } }

        /// <summary>
        /// Dispose calls Dispose on this table and then sets the property to null, so code that
        /// kept its own reference must not use the table afterwards.
        /// </summary>
        private DataTable _Source_DataTable;
        public DataTable Source_DataTable { get { return _Source_DataTable; } set { _Source_DataTable = value; OnPropertyChanged(() => Source_DataTable); } }

        private DataTable _Target_DataTable;
        public DataTable Target_DataTable { get { return _Target_DataTable; } set { _Target_DataTable = value; OnPropertyChanged(() => Target_DataTable); } }

        /// <summary>
        /// Dispose sets these result tables to null but does not call Dispose on them, so another
        /// holder of the same table can still use it.
        /// </summary>
        private DataTable _SourceQueryResults;
        public DataTable SourceQueryResults { get { return _SourceQueryResults; } set { _SourceQueryResults = value; OnPropertyChanged(() => SourceQueryResults); } }

        private DataTable _TargetQueryResults;
        public DataTable TargetQueryResults { get { return _TargetQueryResults; } set { _TargetQueryResults = value; OnPropertyChanged(() => TargetQueryResults); } }

        /// <summary>
        /// Status and DataLoadStatus are separate values, and setting one leaves the other
        /// unchanged.
        /// </summary>
        private EStatus _Status;
        public EStatus Status { get { return _Status; } set { _Status = value; OnPropertyChanged(() => Status); } }

        private EStatus _DataLoadStatus;
        public EStatus DataLoadStatus { get { return _DataLoadStatus; } set { _DataLoadStatus = value; OnPropertyChanged(() => DataLoadStatus); } }

        /// <summary>
        /// Null until stored. Subtracting Source_startTime from Source_EndTime gives a nullable
        /// TimeSpan that is null when either value is null; for a start and an end 42 seconds
        /// apart, it gives 42 seconds.
        /// </summary>
        private DateTime? _Source_startTime;
        public DateTime? Source_startTime { get { return _Source_startTime; } set { _Source_startTime = value; OnPropertyChanged(() => Source_startTime); } }

        private DateTime? _Source_EndTime;
        public DateTime? Source_EndTime { get { return _Source_EndTime; } set { _Source_EndTime = value; OnPropertyChanged(() => Source_EndTime); } }

        /// <summary>
        /// The target timings are kept apart from the source ones, so each side's duration is
        /// measured on its own.
        /// </summary>
        private DateTime? _Target_startTime;
        public DateTime? Target_startTime { get { return _Target_startTime; } set { _Target_startTime = value; OnPropertyChanged(() => Target_startTime); } }

        private DateTime? _Target_EndTime;
        public DateTime? Target_EndTime { get { return _Target_EndTime; } set { _Target_EndTime = value; OnPropertyChanged(() => Target_EndTime); } }

        /// <summary>
        /// Null until loaded or assigned, and the class never fills these from the clock.
        /// </summary>
        private DateTime? _CreatedDate;
        public DateTime? CreatedDate { get { return _CreatedDate; } set { _CreatedDate = value; OnPropertyChanged(() => CreatedDate); } }

        private DateTime? _ModifiedDate;
        public DateTime? ModifiedDate { get { return _ModifiedDate; } set { _ModifiedDate = value; OnPropertyChanged(() => ModifiedDate); } }

        /// <summary>
        /// The dynamic type binds member calls at run time, so a wrong member name fails only when
        /// that call is reached. Dispose disposes the stored object only when it implements
        /// IDisposable.
        /// </summary>
        private dynamic _Source_BrowserControl;
        public dynamic Source_BrowserControl { get { return _Source_BrowserControl; } set { _Source_BrowserControl = value; OnPropertyChanged(() => Source_BrowserControl); } }

        private dynamic _Target_BrowserControl;
        public dynamic Target_BrowserControl { get { return _Target_BrowserControl; } set { _Target_BrowserControl = value; OnPropertyChanged(() => Target_BrowserControl); } }

        /// <summary>
        /// Null until assigned. Invoking a null delegate throws NullReferenceException, so callers
        /// must check for null first.
        /// </summary>
        private DelegateFactory.PostMessageDelegate _Source_PostCallBack;
        public DelegateFactory.PostMessageDelegate Source_PostCallBack { get { return _Source_PostCallBack; } set { _Source_PostCallBack = value; OnPropertyChanged(() => Source_PostCallBack); } }

        private DelegateFactory.PostMessageDelegate _Target_PostCallBack;
        public DelegateFactory.PostMessageDelegate Target_PostCallBack { get { return _Target_PostCallBack; } set { _Target_PostCallBack = value; OnPropertyChanged(() => Target_PostCallBack); } }

        /// <summary>
        /// Not changed by any setter in this class, including when IsDirty changes.
        /// </summary>
        private bool _IsSaved;
        public bool IsSaved { get { return _IsSaved; } set { _IsSaved = value; OnPropertyChanged(() => IsSaved); } }

        /// <summary>
        /// Creator and updater strings, each reading "" when unset.
        /// </summary>
        private string _Owner_Created;
        public string Owner_Created { get { if (_Owner_Created == null) { _Owner_Created = string.Empty; } return _Owner_Created; } set { _Owner_Created = value; OnPropertyChanged(() => Owner_Created); } }

        private string _Owner_updated;
        public string Owner_updated { get { if (_Owner_updated == null) { _Owner_updated = string.Empty; } return _Owner_updated; } set { _Owner_updated = value; OnPropertyChanged(() => Owner_updated); } }

        /// <summary>
        /// A single mapping string that is separate from both column strings and from the mapping
        /// collections.
        /// </summary>
        private string _Mapping;
        public string Mapping { get { if (_Mapping == null) { _Mapping = string.Empty; } return _Mapping; } set { _Mapping = value; OnPropertyChanged(() => Mapping); } }

        /// <summary>
        /// Distinct from Target_SAP_REPORT_CUID and Target_CUID, with no link between the three
        /// kept here.
        /// </summary>
        private string _Target_REPORT_CUID;
        public string Target_REPORT_CUID { get { if (_Target_REPORT_CUID == null) { _Target_REPORT_CUID = string.Empty; } return _Target_REPORT_CUID; } set { _Target_REPORT_CUID = value; OnPropertyChanged(() => Target_REPORT_CUID); } }

        /// <summary>
        /// Data types per side are kept as text that this class does not parse.
        /// </summary>
        private string _Source_DataTypes;
        public string Source_DataTypes { get { if (_Source_DataTypes == null) { _Source_DataTypes = string.Empty; } return _Source_DataTypes; } set { _Source_DataTypes = value; OnPropertyChanged(() => Source_DataTypes); } }

        private string _Target_DataTypes;
        public string Target_DataTypes { get { if (_Target_DataTypes == null) { _Target_DataTypes = string.Empty; } return _Target_DataTypes; } set { _Target_DataTypes = value; OnPropertyChanged(() => Target_DataTypes); } }

        /// <summary>
        /// Per-side messages are separate from Message and Error_Message, and they read "" when
        /// unset.
        /// </summary>
        private string _Source_Message;
        public string Source_Message { get { if (_Source_Message == null) { _Source_Message = string.Empty; } return _Source_Message; } set { _Source_Message = value; OnPropertyChanged(() => Source_Message); } }

        private string _Target_Message;
        public string Target_Message { get { if (_Target_Message == null) { _Target_Message = string.Empty; } return _Target_Message; } set { _Target_Message = value; OnPropertyChanged(() => Target_Message); } }

        /// <summary>
        /// Separate fields that change only when a caller assigns them.
        /// </summary>
        private string _Source_Table_Name_Old;
        public string Source_Table_Name_Old { get { if (_Source_Table_Name_Old == null) { _Source_Table_Name_Old = string.Empty; } return _Source_Table_Name_Old; } set { _Source_Table_Name_Old = value; OnPropertyChanged(() => Source_Table_Name_Old); } }

        private string _Target_Table_Name_Old;
        public string Target_Table_Name_Old { get { if (_Target_Table_Name_Old == null) { _Target_Table_Name_Old = string.Empty; } return _Target_Table_Name_Old; } set { _Target_Table_Name_Old = value; OnPropertyChanged(() => Target_Table_Name_Old); } }

        /// <summary>
        /// Zero by default; it is not computed from the data tables or the row arrays.
        /// </summary>
        private int _Row_Count;
        public int Row_Count { get { return _Row_Count; } set { _Row_Count = value; OnPropertyChanged(() => Row_Count); } }

        /// <summary>
        /// There is no null-to-empty fallback here, so null means no value has been stored for that
        /// side.
        /// </summary>
        private string _Source_Value;
        public string Source_Value { get { return _Source_Value; } set { _Source_Value = value; OnPropertyChanged(() => Source_Value); } }

        private string _Target_Value;
        public string Target_Value { get { return _Target_Value; } set { _Target_Value = value; OnPropertyChanged(() => Target_Value); } }

        /// <summary>
        /// Each side's URL reads "" when unset and is not checked here.
        /// </summary>
        private string _SourceChangeURL;
        public string SourceChangeURL { get { if (_SourceChangeURL == null) { _SourceChangeURL = string.Empty; } return _SourceChangeURL; } set { _SourceChangeURL = value; OnPropertyChanged(() => SourceChangeURL); } }

        private string _TargetChangeURL;
        public string TargetChangeURL { get { if (_TargetChangeURL == null) { _TargetChangeURL = string.Empty; } return _TargetChangeURL; } set { _TargetChangeURL = value; OnPropertyChanged(() => TargetChangeURL); } }

        /// <summary>
        /// Each suite name reads "" when unset, independently for each side.
        /// </summary>
        private string _Source_TestSuiteName;
        public string Source_TestSuiteName { get { if (_Source_TestSuiteName == null) { _Source_TestSuiteName = string.Empty; } return _Source_TestSuiteName; } set { _Source_TestSuiteName = value; OnPropertyChanged(() => Source_TestSuiteName); } }

        private string _Target_TestSuiteName;
        public string Target_TestSuiteName { get { if (_Target_TestSuiteName == null) { _Target_TestSuiteName = string.Empty; } return _Target_TestSuiteName; } set { _Target_TestSuiteName = value; OnPropertyChanged(() => Target_TestSuiteName); } }

        /// <summary>
        /// Null until assigned and not called anywhere in this class, so the caller decides when it
        /// runs.
        /// </summary>
        private DelegateFactory.PostMessageDelegate _BrowserPoolDelegate;
        public DelegateFactory.PostMessageDelegate BrowserPoolDelegate { get { return _BrowserPoolDelegate; } set { _BrowserPoolDelegate = value; OnPropertyChanged(() => BrowserPoolDelegate); } }

        /// <summary>
        /// Releases the browser controls and the loaded data of both sides.
        /// </summary>
        public void Dispose()
        {
            // Both controls go into one object array, so the same disposal code runs for each
            // side, and null entries just skip disposal.
            foreach (object browser in new object[] { _Source_BrowserControl, _Target_BrowserControl })
            {
                // Each control gets its own try, so a failure while disposing the source control
                // does not stop the target control from being disposed.
                try
                {
                    (browser as IDisposable)?.Dispose();
                }
                catch (Exception ex)
                {
                    // Logs and continues, so Dispose never throws because of a browser control.
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
            // Clearing through the setters raises change notifications, so bound views let go of
            // the controls. A second Dispose call finds null here and disposes nothing.
            Source_BrowserControl = null;
            Target_BrowserControl = null;
            // The tables are disposed before their references are cleared; the null-conditional
            // call skips a side that never loaded a table.
            Source_DataTable?.Dispose();
            Target_DataTable?.Dispose();
            Source_DataTable = null;
            Target_DataTable = null;
            // The result tables are dropped without Dispose, so another holder of the same table
            // can still use it.
            SourceQueryResults = null;
            TargetQueryResults = null;
            // Only these two byte arrays are cleared here; the other per-side arrays keep their
            // contents.
            Source_Data = null;
            Target_Data = null;
            // Runs last, after all cleanup, and tells the runtime not to finalize this instance.
            GC.SuppressFinalize(this);
        }
    }
}
