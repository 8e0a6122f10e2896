using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using Selvivik.ArchitectedInterfaces;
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

        public int TestCaseId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PageName { get; set; }
        public string PagePath { get; set; }
        public BIModelType Model_type { get; set; }
        public BIModel BIModel { get; set; }
        public BIModelCollection UserCollection { get; set; }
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

        public ObservableCollection<string> FormatCollection { get; set; }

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
