#region [Using Directives]
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace Selvivik.CommonControls.Model.Catalog
{
    /// <summary>
    /// Represents the model for cataloging runs in a Selvivik application.
    /// </summary>
    public class Catalog_RunModel : SelvivikViewModelBase
    {
        #region [Declarations]
        /// <summary>
        /// Represents the JSON string for the catalog.
        /// </summary>
        private string _CatalogJSON;

        /// <summary>
        /// Represents a list of Catalog_PBIPage objects.
        /// </summary>
        private List<Catalog_PBIPage> _page_list;

        /// <summary>
        /// Represents the details of a Catalog_PBI_Report.
        /// </summary>
        private Catalog_PBI_Report _report_details;

        /// <summary>
        /// Represents the model for a BI connection.
        /// </summary>
        private BIModel _bIConnection = new BIModel();

        /// <summary>
        /// The starting time of the catalog run.
        /// </summary>
        private DateTime _startTime;

        /// <summary>
        /// Represents the end time.
        /// </summary>
        private DateTime _endTime;

        /// <summary>
        /// The duration of the catalog run.
        /// </summary>
        private double _duration;

        /// <summary>
        /// Represents the final status of an operation.
        /// </summary>
        private EStatus _final_Status;


        /// <summary>
        /// Represents the catalog XML data in a byte array format.
        /// </summary>
        private byte[] _CatalogXML_data;

        /// <summary>
        /// Represents the catalog XML data as a string.
        /// </summary>
        private string _CatalogXML_dataString = string.Empty;

        /// <summary>
        /// Represents the status of the catalog XML.
        /// </summary>
        private EStatus _CatalogXML_status;

        /// <summary>
        /// Represents the audit data in byte array format.
        /// </summary>
        private byte[] _Audit_data;

        /// <summary>
        /// Represents the status of the audit data.
        /// </summary>
        private EStatus _AuditData_Status;

        /// <summary>
        /// Represents the audit data as a string.
        /// </summary>
        private string _AuditData_datastring = string.Empty;

        /// <summary>
        /// Represents the permissions data in byte array format.
        /// </summary>
        private byte[] _Permissions_data;

        /// <summary>
        /// Represents the permission status.
        /// </summary>
        private EStatus _Permissions_Status;

        /// <summary>
        /// Represents the permissions data in string format.
        /// </summary>
        private string _Permissions_datastring = string.Empty;

        /// <summary>
        /// Represents an error.
        /// </summary>
        private string _error;

        /// <summary>
        /// Represents the file path of the catalog.
        /// </summary>
        private string _catalogFilePath;
        #endregion

        #region [Properties]
        /// <summary>
        /// Gets or sets the JSON representation of the catalog.
        /// </summary>
        /// <value>The catalog JSON string.</value>
        public string CatalogJSON
        {
            get
            {
                // Normalizes null to an empty string on read, so callers never see null even when
                // null was assigned or deserialized.
                if (string.IsNullOrEmpty(_CatalogJSON))
                {
                    _CatalogJSON = string.Empty;
                }
                return _CatalogJSON;
            }
            set
            {
                _CatalogJSON = value;
                OnPropertyChanged(() => CatalogJSON);
            }
        }

        /// <summary>
        /// Gets or sets the list of Catalog_PBIPage objects representing the pages in the catalog.
        /// </summary>
        public List<Catalog_PBIPage> Page_List
        {
            get
            {
                // Created lazily on first read, so reading Page_List never returns null; a null
                // assignment is replaced with a new empty list on the next read.
                if (_page_list == null)
                {
                    _page_list = new List<Catalog_PBIPage>();
                }
                return _page_list;
            }
            set
            {
                _page_list = value;
                OnPropertyChanged(() => Page_List);
            }
        }

        /// <summary>
        /// Gets or sets the details of the Catalog_PBI_Report.
        /// </summary>
        /// <returns>The Catalog_PBI_Report object containing the details of the report.</returns>
        public Catalog_PBI_Report Report_details
        {
            get
            {
                // Lazily creates an empty report on first read, so callers can set members on
                // Report_details without a null check.
                if (_report_details == null)
                {
                    _report_details = new Catalog_PBI_Report();
                }
                return _report_details;
            }
            set
            {
                _report_details = value;
                OnPropertyChanged(() => Report_details);
            }
        }

        /// <summary>
        /// Gets or sets the start time of the catalog run.
        /// </summary>
        /// <value>The start time of the catalog run.</value>
        [JsonIgnore]
        public DateTime StartTime { get { return _startTime; } set { _startTime = value; OnPropertyChanged(() => StartTime); OnPropertyChanged(() => Duration); } }

        /// <summary>
        /// Gets or sets the BI connection.
        /// </summary>
        /// <value>
        /// The BI connection.
        /// </value>
        public BIModel BIConnection { get { return _bIConnection; } set { _bIConnection = value; OnPropertyChanged(() => BIConnection); } }

        /// <summary>
        /// Gets or sets the end time of the catalog run.
        /// </summary>
        /// <value>
        /// The <see cref="DateTime"/> representing the end time of the catalog run.
        /// </value>
        [JsonIgnore]
        public DateTime EndTime { get { return _endTime; } set { _endTime = value; OnPropertyChanged(() => EndTime); OnPropertyChanged(() => Duration); } }

        /// <summary>
        /// Gets or sets the duration in seconds.
        /// </summary>
        /// <value>
        /// The duration in seconds.
        /// </value>
        [JsonIgnore]
        public double Duration
        {
            get
            {
                // Duration is only recomputed when EndTime is later than StartTime; otherwise the
                // last computed or assigned value is returned, so an unset or earlier EndTime does
                // not yield a negative or zero duration.
                if (EndTime > StartTime)
                {
                    // Seconds rounded to two places, e.g. a start of 10:00:00 and an end of
                    // 10:01:05.257 give 65.26.
                    _duration = Math.Round((EndTime - StartTime).TotalSeconds, 2);
                }
                return _duration;
            }
            // A value set here is overwritten on the next read whenever EndTime is later than
            // StartTime.
            set { _duration = value; OnPropertyChanged(() => Duration); }
        }

        /// <summary>
        /// Gets or sets the final status of the operation.
        /// </summary>
        /// <value>The final status of the operation.</value>
        [JsonIgnore]
        public EStatus final_Status
        {
            // Also skipped by JSON serialization, like the part statuses it is derived from, so a
            // deserialized run starts with every status at its default.
            get
            {
                // The result is cached in the field: once it holds anything other than None, later
                // changes to the three part statuses are not reflected until final_Status is set
                // back to None.
                if (_final_Status == EStatus.None)
                {
                    string status = string.Empty;
                    // Joins the three part statuses as names, e.g. "Pass,Running,Warning", so the
                    // checks below are substring tests on enum names rather than value
                    // comparisons.
                    status = CatalogXML_status + "," + Permissions_Status + "," + AuditData_Status;

                    // Priority is Stopped, then Running, then Error, Fail, Warning, None, with
                    // Pass only when none of those names appear; e.g. "Pass,Running,Warning" gives
                    // Running and "Pass,Stopped,Error" gives Stopped.
                    if (status.Contains(EStatus.Running.ToString()) && !status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_Status = EStatus.Running;
                    }
                    else if (status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_Status = EStatus.Stopped;
                    }
                    else if (status.Contains(EStatus.Error.ToString()))
                    {
                        _final_Status = EStatus.Error;
                    }
                    else if (status.Contains(EStatus.Fail.ToString()))
                    {
                        _final_Status = EStatus.Fail;
                    }
                    else if (status.Contains(EStatus.Warning.ToString()))
                    {
                        _final_Status = EStatus.Warning;
                    }
                    else if (status.Contains(EStatus.None.ToString()))
                    {
                        _final_Status = EStatus.None;
                    }
                    else
                    {
                        _final_Status = EStatus.Pass;
                    }
                }
                return _final_Status;
            }
            set { _final_Status = value; OnPropertyChanged(() => final_Status); }
        }

        /// <summary>
        /// Gets or sets the catalog XML data.
        /// </summary>
        /// <value>The catalog XML data as a byte array.</value>
        public byte[] CatalogXML_data { get { return _CatalogXML_data; } set { _CatalogXML_data = value; OnPropertyChanged(() => CatalogXML_data); } }

        /// <summary>
        /// Gets or sets the catalog XML data as a string.
        /// </summary>
        /// <value>The catalog XML data as a string.</value>
        public string CatalogXML_dataString { get { return _CatalogXML_dataString; } set { _CatalogXML_dataString = value; OnPropertyChanged(() => CatalogXML_dataString); } }

        /// <summary>
        /// Gets or sets the status of the catalog XML.
        /// </summary>
        /// <value>The status of the catalog XML.</value>
        [JsonIgnore]
        public EStatus CatalogXML_status { get { return _CatalogXML_status; } set { _CatalogXML_status = value; OnPropertyChanged(() => CatalogXML_status); } }

        /// <summary>
        /// Gets or sets the audit data.
        /// </summary>
        /// <value>The audit data as a byte array.</value>
        public byte[] Audit_data { get { return _Audit_data; } set { _Audit_data = value; OnPropertyChanged(() => Audit_data); } }

        /// <summary>
        /// Gets or sets the status of the audit data.
        /// </summary>
        /// <value>The status of the audit data.</value>
        [JsonIgnore]
        public EStatus AuditData_Status { get { return _AuditData_Status; } set { _AuditData_Status = value; OnPropertyChanged(() => AuditData_Status); } }

        /// <summary>
        /// Gets or sets the audit data as a string.
        /// </summary>
        /// <value>The audit data as a string.</value>
        public string AuditData_datastring { get { return _AuditData_datastring; } set { _AuditData_datastring = value; OnPropertyChanged(() => AuditData_datastring); } }


        /// <summary>
        /// Gets or sets the permissions data.
        /// </summary>
        /// <value>The permissions data as a byte array.</value>
        public byte[] Permissions_data { get { return _Permissions_data; } set { _Permissions_data = value; OnPropertyChanged(() => Permissions_data); } }

        /// <summary>
        /// Gets or sets the status of the permissions.
        /// </summary>
        /// <value>The status of the permissions.</value>
        [JsonIgnore]
        public EStatus Permissions_Status { get { return _Permissions_Status; } set { _Permissions_Status = value; OnPropertyChanged(() => Permissions_Status); } }

        /// <summary>
        /// Gets or sets the permissions data as a string.
        /// </summary>
        /// <value>The permissions data as a string.</value>
        public string Permissions_datastring { get { return _Permissions_datastring; } set { _Permissions_datastring = value; OnPropertyChanged(() => Permissions_datastring); } }

        /// <summary>
        /// Gets or sets the error value.
        /// </summary>
        /// <value>The error value.</value>
        public string Error
        {
            get
            {
                // Null becomes an empty string, and any other value is trimmed and stored back, so
                // the stored field itself loses its surrounding whitespace on the first read.
                if (string.IsNullOrEmpty(_error))
                {
                    _error = string.Empty;
                }
                // Only reached with content after the step above, since an empty value was just
                // replaced with string.Empty.
                if (!string.IsNullOrEmpty(_error))
                {
                    _error = _error.Trim();
                }
                return _error;
            }
            set
            {
                _error = value;
                OnPropertyChanged(() => Error);
            }
        }

        /// <summary>
        /// Gets or sets the file path of the catalog.
        /// </summary>
        /// <value>The file path of the catalog.</value>
        public string CatalogFilePath
        {
            get
            {
                // Null is stored back as an empty string, so the path is never null to callers.
                if (string.IsNullOrEmpty(_catalogFilePath))
                {
                    _catalogFilePath = string.Empty;
                }
                return _catalogFilePath;
            }
            set
            {
                _catalogFilePath = value;
                OnPropertyChanged(() => CatalogFilePath);
            }
        }
        #endregion

        #region [Constructor]
        public Catalog_RunModel()
        {

        }
        #endregion
    }
}
