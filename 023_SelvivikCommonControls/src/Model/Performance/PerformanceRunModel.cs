/*
 * Holds the state of one performance run of a BI report: a run identifier, filter and parameter
 * results with error flags derived from them, timings, and the bytes of the run's result.
 * Assigning FiltersData or ParametersCollection recomputes HasFiltersErrors or HasParameterErrors,
 * and those setters notify bindings through OnPropertyChanged. Run_Tableau_Using_TabCmd builds a
 * view URL from Model.PagePath, runs tabcmd login and export in one cmd shell, then loads the
 * exported file into ResultData. Run_Tableau reads a configured wait time and sends the run to the
 * metrics request path, the HTML path, or both, depending on the selected format.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.Data;
using CefSharp;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Data;
using Microsoft.Rest;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using System.Net;
using System.IO;
using Window = System.Windows.Window;
using System.Web;
using Path = System.IO.Path;
using Selvivik.CommonControls.Converter;
using static Selvivik.Common.DelegateFactory;

namespace Selvivik.CommonControls.Model.Performance
{
    public partial class PerformanceRunModel : SelvivikViewModelBase
    {
        private string _uniqueId;
        private byte[] _filtersData;
        private List<TableauParameter> _parametersCollection;
        private bool _hasFiltersErrors;
        private bool _hasParameterErrors;
        private byte[] _marksData;
        private bool _hasMarksErrors;
        private double _javascriptRunDuration;
        private ObservableCollection<TestCaseMetaData> _metaData;
        EventHandler<CommonEventArgs> _tableauDrillDownFailedMessageEvent;
        object _browserControl;
        public PostMessageDelegate PostCallBack;
        public PostMessageDelegate BrowserPoolDelegate;
        bool _run_completed;
        private string _disposition;
        private string _tabbootstrapsession;
        private string _tabparentsheet;
        int _id;
        string _unique_name;
        int _testCaseId;
        int _testplanRunId;
        EStatus _runStatus;
        byte[] _resultData;
        byte[] _metricsData;
        DateTime? _LoginstartTime;
        DateTime? _LoginendTime;
        DateTime? _startTime;
        DateTime? _endTime;
        double _runDuration;
        double _runDuration_Last;
        double _LoginrunDuration;
        string _sourceFile;
        string _message;
        BIModel _bIModel;
        PerformanceModel _model;
        CookieContainer _container;
        private string _runUser;

        [XmlIgnore]
        [JsonIgnore]
        public string UniqueId
        {
            get
            {
                // Null and empty both count as unset, so assigning either makes the next read
                // create and keep a new GUID. The property is excluded from XML and JSON, so a
                // deserialized run gets a fresh id on first read.
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    _uniqueId = Guid.NewGuid().ToString();
                }
                return _uniqueId;
            }
            set
            {
                _uniqueId = value;
            }
        }

        public byte[] FiltersData
        {
            get { return _filtersData; }
            set
            {
                _filtersData = value;
                // A null or empty array is stored but leaves HasFiltersErrors at its previous
                // value. Otherwise the bytes are read as UTF-8 JSON holding a list of
                // TableauFilter, and FilterValueConverter handles the filter values.
                if (value != null && value.Length > 0)
                {
                    List<TableauFilter> tableauFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(System.Text.Encoding.UTF8.GetString(value), new FilterValueConverter());
                    // Filter status is compared against ArchitectedInterfaces.RunStatus, while
                    // parameters use Entities.RunStatus; the two enums are separate types.
                    int errors = tableauFilters.Where(s => s.Status == Selvivik.ArchitectedInterfaces.RunStatus.Error).Count();
                    if (errors > 0)
                        HasFiltersErrors = true;
                    else
                        HasFiltersErrors = false;
                }
            }
        }

        public List<TableauParameter> ParametersCollection
        {
            get
            {
                // The collection is created lazily, so readers never get null, even after null has
                // been assigned.
                if (_parametersCollection == null)
                {
                    _parametersCollection = new List<TableauParameter>();
                }
                return _parametersCollection;
            }
            set
            {

                if (value != null)
                {
                    // Only parameters that are both selected and in Error raise the flag; an
                    // unselected failed parameter is ignored. Assigning null keeps the old flag
                    // value.
                    int errors = value.Where(s => s.Status == Selvivik.Entities.RunStatus.Error && s.Selected == true).Count();
                    if (errors > 0)
                        HasParameterErrors = true;
                    else
                        HasParameterErrors = false;
                }
                _parametersCollection = value;
            }
        }
        public bool HasFiltersErrors
        {
            get { return _hasFiltersErrors; }
            set
            {
                _hasFiltersErrors = value;
                // The notification fires on every assignment, even when the value does not change.
                OnPropertyChanged(() => HasFiltersErrors);
            }
        }
        public bool HasParameterErrors
        {
            get { return _hasParameterErrors; }
            set
            {
                _hasParameterErrors = value;
                OnPropertyChanged(() => HasParameterErrors);
            }
        }
        [Obsolete("Property not in use.")]
        public byte[] MarksData
        {
            get { return _marksData; }
            set
            {
                _marksData = value;
            }
        }
        [Obsolete("Property not in use.")]
        public bool HasMarksErrors
        {
            get { return _hasMarksErrors; }
            set
            {
                _hasMarksErrors = value;
                OnPropertyChanged(() => HasMarksErrors);
            }
        }

        [JsonIgnore]
        public double JavascriptRunDuration
        {
            get { return _javascriptRunDuration; }
            // The setter is private, so only this class records the JavaScript duration.
            // JsonIgnore keeps it out of the JSON form.
            private set
            {
                _javascriptRunDuration = value;
                OnPropertyChanged(()=>JavascriptRunDuration);
            }
        }
        private static string EscapeCmdValue(string value)
        {
            // Removes double quotes so that a value cannot end the quoted arguments of the cmd
            // command string early. Null passes through unchanged.
            return value == null ? null : value.Replace("\"", string.Empty);
        }
        private void Run_Tableau_Using_TabCmd(string paramse)
        {
            // The workbook and view are taken from path segments 2 and 4. For example,
            // "a/b/Wb/c/Sheet" gives "Wb/Sheet?:refresh=yes". With fewer than three segments the
            // URL stays empty and no refresh suffix is added.
            string[] TablueauPagePathsList = this.Model.PagePath.Split(new string[] { "/" }, StringSplitOptions.None);
            string t_namespace = this.Model.BIModel.Bi_namespace_display;
            // A namespace named DEFAULT, in any case and with surrounding spaces, becomes an empty
            // string, so tabcmd gets -t "".
            if (t_namespace.ToUpper().Trim() == "DEFAULT")
            {
                t_namespace = string.Empty;
            }
            string T_weburl = string.Empty;
            for (int i = 0; i < TablueauPagePathsList.Length; i++)
            {
                if (i == 2)
                {
                    T_weburl = TablueauPagePathsList[i];
                }
                if (i == 4)
                {
                    T_weburl = T_weburl + "/" + TablueauPagePathsList[i];

                }
            }
            if (!string.IsNullOrEmpty(T_weburl))
            {
                T_weburl = T_weburl + "?:refresh=yes";
            }

            if (!string.IsNullOrEmpty(paramse))
            {
                // The parameters arrive URL-encoded and are decoded before being appended as extra
                // query arguments after the refresh flag.
                T_weburl = T_weburl + "&" + HttpUtility.UrlDecode(paramse);
            }
            T_weburl = EscapeCmdValue(T_weburl);
            t_namespace = EscapeCmdValue(t_namespace);
            string download_file = string.Empty;
            // Every export goes to a new GUID-named file under the app's Performance folder, so
            // runs never overwrite each other's output.
            var temp_folder = Path.Combine(ConfigurationHelper.AppDirectory, "Performance");
            if (!Directory.Exists(temp_folder))
            {
                Directory.CreateDirectory(temp_folder);
            }
            string ext = ".pdf";
            string file_name_uniqueId = Guid.NewGuid().ToString() + ext;
            download_file = Path.Combine(temp_folder, file_name_uniqueId);

            Uri tableauUri = new Uri(this.Model.BIModel.Url);
            // Custom credentials over a Selenium connection log in against Additional_url; every
            // other case uses Url.
            if (this.Model.BIModel.IsSeleniumConnection && this.Model.BIModel.UseCustomCredentials)
            {
                tableauUri = new Uri(this.Model.BIModel.Additional_url);
            }
            else
            {
                tableauUri = new Uri(this.Model.BIModel.Url);
            }
            string T_weburl_login_format = tableauUri.Scheme + Uri.SchemeDelimiter + tableauUri.Host + ":" + tableauUri.Port;
            if (Model.Model_type == BIModelType.Tableau)
            {
                // This branch only sets ext. A format other than PDF or DATA is rewritten to PDF,
                // so later checks see PDF.
                if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                {
                    ext = ".pdf";
                }
                else if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                {
                    ext = ".csv";
                }
                else
                {
                    this.Model.SelectedFormat = "PDF";
                    ext = ".pdf";
                }
                
            }
            else
            {
                ext = ".pdf";
            }
            string TabCmd_login = "tabcmd login -s " + T_weburl_login_format + " -u \"" + EscapeCmdValue(Model.BIModel.UserName) + "\" -p \"" + EscapeCmdValue(Model.BIModel.Password) + "\"";
            // The logged copy of each command swaps the password for a placeholder, while the
            // executed command carries the real one.
            Logger4Net.Write(LogLevel.Info, "tabcmd login -s " + T_weburl_login_format + " -u " + Model.BIModel.UserName + " -p <password> ");
            string TabCommand = string.Empty;
            string runtype = "fullpdf";
            if (Model.Model_type == BIModelType.Tableau)
            {
                // PDF maps to --pdf and DATA to --csv, and any other format falls back to PDF.
                // Non-Tableau model types always use --fullpdf.
                if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                {
                    TabCommand = "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --pdf  -f \"" + download_file + "\" --password \"" + EscapeCmdValue(Model.BIModel.Password) + "\" --timeout " + Model.Settings.TimeOut;
                    Logger4Net.Write(LogLevel.Info, "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --pdf  -f \"" + download_file + "\" --password \"<password>\" --timeout " + Model.Settings.TimeOut);
                }
                else if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                {
                    TabCommand = "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --csv  -f \"" + download_file + "\" --password \"" + EscapeCmdValue(Model.BIModel.Password) + "\" --timeout " + Model.Settings.TimeOut;
                    Logger4Net.Write(LogLevel.Info, "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --csv  -f \"" + download_file + "\" --password \"<password>\" --timeout " + Model.Settings.TimeOut);
                }
                else
                {
                    this.Model.SelectedFormat = "PDF";
                    TabCommand = "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --pdf  -f \"" + download_file + "\" --password \"" + EscapeCmdValue(Model.BIModel.Password) + "\" --timeout " + Model.Settings.TimeOut;
                    Logger4Net.Write(LogLevel.Info, "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --pdf  -f \"" + download_file + "\" --password \"<password>\" --timeout " + Model.Settings.TimeOut);
                }
                
            }
            else
            {
                TabCommand = "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --fullpdf  -f \"" + download_file + "\" --password \"" + EscapeCmdValue(Model.BIModel.Password) + "\" --timeout " + Model.Settings.TimeOut;
                Logger4Net.Write(LogLevel.Info, "tabcmd export -t \"" + t_namespace + "\" \"" + T_weburl + "\" --fullpdf  -f \"" + download_file + "\" --password \"<password>\" --timeout " + Model.Settings.TimeOut);
            }
            string file_log_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
            Logger4Net.Write(LogLevel.Info, "TabCMD Log :");
            // Login and export run in one cmd /C shell chained with "&", so the export runs even
            // if the login fails. Each step appends its output to Log.log in the executing
            // directory, and tabcmd is run from the repository's configured TabCmdPath.
            TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + TabCmd_login + " >> \"" + file_log_path + "\" & " + TabCommand + " >> \"" + file_log_path + "\" &  exit ", TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
            Logger4Net.Write(LogLevel.Info, "TabCMD Log :");
            // File.ReadAllBytes throws if the export did not create the file; in that case
            // Model.Parameters is not updated either.
            this.ResultData = File.ReadAllBytes(download_file);
            Model.Parameters = paramse;
        }
        private void Run_Tableau(int row_count, ref string url, ref int DelayOffSet, WebResponseModelCollection webresponse_col)
        {
            int W_value = 0;
            WebResponseModel webresult = new WebResponseModel();
            // If RequestResponseWaitTime is missing or not an integer, TryParse leaves the wait at
            // 0.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out W_value);
            // Any format other than HTML forces the run type to both, so the metrics request
            // always runs in that case. This check trims the format string, but the HTML check
            // below does not.
            if (this.Model.SelectedFormat.ToUpper().Trim() != "HTML")
            {
                this.Model.BITab_runtype = BITableauRunType.both;
            }
            if (this.Model.BITab_runtype == BITableauRunType.Metrics || this.Model.BITab_runtype == BITableauRunType.both)
            {
                // Metrics run first and can change url and webresult, which the HTML step then
                // reuses.
                Run_Tableau_InitialRequest_Metrics(row_count, ref url, webresponse_col, ref webresult, W_value);
            }
            if (this.Model.SelectedFormat.ToUpper() == "HTML")
            {
                // With HTML selected, the HTML step runs after the metrics request if the run type
                // also includes metrics, and alone otherwise. DelayOffSet is passed by reference
                // so the caller sees any change made to it.
                Run_Tableau_HTML(ref DelayOffSet, webresponse_col, ref webresult);
            }
        }
    }
}
