using System;
using Newtonsoft.Json;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Catalog
{
    /// <summary>
    /// Run settings of a cross-environment (catalog) test plan: which parts of each object are
    /// compared, the second connection, the users and the run's names. ToString gives the JSON that
    /// LoadSettings reads back; the time-out comes from the configuration until one is set.
    /// </summary>
    public class CatalogSettings : BaseSettings
    {
        private bool _isCatalogXML;
        private bool _isPermissions;
        private bool _isAuditdata;
        private bool _isBenchmarkChecked;
        private bool _multiUser;
        private int _multiUsersCount;
        private bool _useDashboard;
        private BIModel _biModel;

        public string Source_Catalog_Path { get; set; }
        public string Var_SelLectedProject { get; set; }
        public string Schedule_UID { get; set; }
        public string Session_Name { get; set; }
        public string Test_Case_Run_Name_Prefix { get; set; }
        public string Var_FlowVer { get; set; }
        public string Var_running_server_start_time { get; set; }
        public string Var_running_client_start_time { get; set; }

        public int ParallelUsers
        {
            get { return ParallelReports; }
            set { ParallelReports = value; OnPropertyChanged(() => ParallelUsers); }
        }
        public bool IsCatalogXML
        {
            get { return _isCatalogXML; }
            set { _isCatalogXML = value; OnPropertyChanged(() => IsCatalogXML); }
        }
        public bool IsPermissions
        {
            get { return _isPermissions; }
            set { _isPermissions = value; OnPropertyChanged(() => IsPermissions); }
        }
        public bool IsAuditdata
        {
            get { return _isAuditdata; }
            set { _isAuditdata = value; OnPropertyChanged(() => IsAuditdata); }
        }
        public bool isBenchmarkChecked
        {
            get { return _isBenchmarkChecked; }
            set { _isBenchmarkChecked = value; OnPropertyChanged(() => isBenchmarkChecked); }
        }
        public bool MultiUser
        {
            get { return _multiUser; }
            set { _multiUser = value; OnPropertyChanged(() => MultiUser); }
        }
        public int MultiUsersCount
        {
            get { return _multiUsersCount; }
            set { _multiUsersCount = value; OnPropertyChanged(() => MultiUsersCount); }
        }
        public bool UseDashboard
        {
            get { return _useDashboard; }
            set { _useDashboard = value; OnPropertyChanged(() => UseDashboard); }
        }
        /// <summary>
        /// The connection the benchmark environment is compared with.
        /// </summary>
        public BIModel BIModel
        {
            get { return _biModel; }
            set { _biModel = value; OnPropertyChanged(() => BIModel); }
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Fills this instance from the JSON that ToString gave. Null or empty input changes
        /// nothing; a parse error is logged and the values read before it stay.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!String.IsNullOrEmpty(settings))
                    JsonConvert.PopulateObject(settings, this);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
