using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Performance
{
    /// <summary>
    /// One page of a performance test plan: the report or dashboard page measured, the user it is
    /// opened as, the output format and parameters, and the time (SLA) it must load within.
    /// </summary>
    public class PerformanceModel : SelvivikViewModelBase
    {
        private const string tableauDataParameters_one = "&valueformat=formattedValue";
        private const string tableauDataParameters_two = "&includeallcolumns=false";
        private const string tableauDataParameters_three = "&resultset=summary";

        private bool _isSelected;
        private string _selectedFormat;
        private EStatus _dataLoadStatus;
        private BIModelCollection _userCollection;
        private ObservableCollection<string> _formatCollection;

        public int TestCaseId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PageName { get; set; }
        public string PagePath { get; set; }
        public BIModelType Model_type { get; set; }
        public BIModel BIModel { get; set; }
        /// <summary>The users of the page's connection, unless set.</summary>
        public BIModelCollection UserCollection
        {
            get { return _userCollection == null && BIModel != null ? TreeModelData.Instance.GetUserCollection(BIModel.Mapping) : _userCollection; }
            set { _userCollection = value; }
        }
        public string Parameters { get; set; }
        public List<TableauParameter> ParametersCollection { get; set; }
        /// <summary>Seconds the page must load within to pass.</summary>
        public double SLA_Time { get; set; }
        public TestCaseProperties Properties { get; set; }
        /// <summary>Whether the page could be reached, saved as the access column.</summary>
        public EStatus Status { get; set; }
        public ResultDataType Data_ResultSet { get; set; }

        public string SAP_REPORT_CUID { get; set; }
        public string Project_Id { get; set; }
        public string Workbook_id { get; set; }
        public string Worksheet_Id { get; set; }
        public string View_id { get; set; }
        public string SiteId { get; set; }
        public string Tab_User_id { get; set; }
        public string tableau_content_url { get; set; }
        public BITableauRunType BITab_runtype { get; set; }
        public byte[] FiltersData { get; set; }
        public byte[] MarksData { get; set; }
        public string DrilldownConfig { get; set; }
        public string SelectedLoad { get; set; }
        public string UniqueId { get; set; }
        public PerformanceSettings Settings { get; set; } = new PerformanceSettings();
        /// <summary>The browser the page is opened in: that of its connection.</summary>
        public Selvivik.Common.Browser SelectedBrowser { get { return BIModel != null ? BIModel.SelectedBrowser : default(Selvivik.Common.Browser); } }

        public bool Is_New { get; set; }
        public bool IsDirty { get; set; }
        public bool IsSaved { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsPageChecked { get; set; }
        public bool IsPortalChecked { get; set; }

        /// <summary>The formats of the page's BI kind by their ids, unless set.</summary>
        public ObservableCollection<string> FormatCollection
        {
            get
            {
                if (_formatCollection == null && BIModel != null)
                    return new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection.Where(f => f.Soft_type == BIModel.BI_Type.softwareType).OrderBy(f => f.ID).Select(f => f.Format).Distinct());
                return _formatCollection;
            }
            set { _formatCollection = value; }
        }

        public string SelectedFormat
        {
            get { return _selectedFormat; }
            set { _selectedFormat = value; OnPropertyChanged(() => SelectedFormat); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
        }

        public EStatus DataLoadStatus
        {
            get { return _dataLoadStatus; }
            set { _dataLoadStatus = value; OnPropertyChanged(() => DataLoadStatus); }
        }

        /// <summary>
        /// Records the sheets of the Tableau view (its children, else the page itself) in
        /// Properties.WorksheetsList, matched without case, so repeated calls add no duplicates.
        /// </summary>
        public void LoadWorksheetsList(BIModel view)
        {
            if (Properties == null)
                Properties = new TestCaseProperties();
            IEnumerable<string> names = view != null && view.Children != null && view.Children.Count > 0 ? view.Children.Select(c => c.Name) : new[] { PageName };
            foreach (string name in names)
            {
                if (!Properties.WorksheetsList.Any(w => string.Equals(w.Name, name, System.StringComparison.InvariantCultureIgnoreCase)))
                    Properties.WorksheetsList.Add(new VizObject { Name = name });
            }
        }

        /// <summary>
        /// For a Tableau image page exported as DATA, appends the data-export options (value
        /// format, include-all-columns, result set) that Parameters does not already name.
        /// </summary>
        public void setParameters()
        {
            if (BIModel != null && SelectedFormat != null && SelectedFormat.ToUpper().Equals("DATA") && BIModel.BI_Type.softwareType == BISoftware.TABLEAU && Model_type == BIModelType.TableauView)
            {
                string current = HttpUtility.UrlDecode(Parameters ?? string.Empty).ToLower();
                if (!current.Contains("valueformat"))
                    Parameters += tableauDataParameters_one;
                if (!current.Contains("includeallcolumns"))
                    Parameters += tableauDataParameters_two;
                if (!current.Contains("resultset"))
                    Parameters += tableauDataParameters_three;
            }
        }
    }
}
