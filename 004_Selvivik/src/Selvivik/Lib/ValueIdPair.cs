/*
 * Declares the view-model and data types behind a job-scheduling form, plus a Quartz job that
 * hands a fired schedule to an external engine. ScheduleModel seeds five repetition choices; the
 * weekday and month lists come from the current culture. It also offers a help command that opens
 * a link looked up from a path string. When a schedule fires, TestPlanJob copies the job key, its
 * data map and shared connection settings into a nested Configuration. It serializes that to XML
 * under a Jobs folder, named after the job, and starts the engine executable with the file path as
 * its argument. The small item classes and collection types carry the form's selection lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Quartz;
using Quartz.Util;
using System.Xml.Serialization;
using log4net;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Selvivik.Common;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System.Linq.Expressions;
using Selvivik.Common.Logging;

namespace Selvivik.Lib
{
    /// <summary>
    /// The XML root is spelled "ValueIdpair", which differs in case from the class name, so
    /// serialized documents use that exact spelling.
    /// </summary>
    [Serializable]
    [XmlRoot("ValueIdpair")]
    public class ValueIdPair
    {
        private int _id;
        private string _displayName;
        [XmlElement(ElementName = "Id")]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        [XmlElement(ElementName = "DisplayName")]
        public string DisplayName
        {
            get 
            {
                // A null or empty name is stored back as an empty string, so reads never return
                // null. A null set is only normalized on the next read.
                if (string.IsNullOrEmpty(_displayName))
                {
                    _displayName = string.Empty;
                }
                return _displayName; }
            set { _displayName = value; }
        }

    }


    /// <summary>
    /// View model for the schedule form. Each setter raises a property-change notification through
    /// the base class.
    /// </summary>
    public class ScheduleModel : SelvivikViewModelBase
    {

        private int _scheduleId = 0;
        public int ScheduleId
        {
            get { return _scheduleId; }
            set
            {
                _scheduleId = value; 
                this.OnPropertyChanged(() => ScheduleId);
            }
        }
        
        private string _JobName = string.Empty;
        public string JobName
        {
            get
            {
                // Normalization runs on every read and writes back to the field without raising a
                // change notification. For "My  Daily Job ": Trim gives "My  Daily Job", spaces
                // become underscores giving "My__Daily_Job", and the next replace collapses that
                // to "My_Daily_Job".
                if (_JobName != null)
                {
                    _JobName = _JobName.Trim().Replace(" ", "_").Replace("__", "_").Replace("___", "_").Replace("__", "_");
                }
                return _JobName;
            }
            set
            {
                _JobName = value;
                this.OnPropertyChanged(() => JobName);
            }
        }

        /// <summary>
        /// Read-only; it shows the display name of the time zone of the machine running this code,
        /// not one stored with the schedule.
        /// </summary>
        public string TimeZone
        {
            get { return TimeZoneInfo.Local.DisplayName; }
        }

        /// <summary>
        /// Defaults to the current local time, formatted with the current culture. The getter
        /// refills it the same way if it is set to null or empty.
        /// </summary>
        private string _startDate = DateTime.Now.ToString();
        public string StartDate
        {
            get
            {
                if (string.IsNullOrEmpty(_startDate))
                {
                    _startDate = DateTime.Now.ToString();
                }
                return _startDate;
            }
            set { _startDate = value; this.OnPropertyChanged(() => StartDate); }
        }
        
        private bool _isEndDateSelected = false;
        public bool IsEndDateSelected
        {
            get { return _isEndDateSelected; }
            set
            {
                _isEndDateSelected = value;
                this.OnPropertyChanged(() => IsEndDateSelected);
            }
        }

        private bool _Is_Benchmark = false;
        public bool Is_Benchmark
        {
            get { return _Is_Benchmark; }
            set
            {
                _Is_Benchmark = value;
                this.OnPropertyChanged(() => Is_Benchmark);
            }
        }

        private string _startTime;
        public string StartTime
        {
            get { return _startTime; }
            set { _startTime = value; this.OnPropertyChanged(() => StartTime); }
        }

        private bool _endDateSelected = false;
        public bool EndDateSelected
        {
            get { return _endDateSelected; }
            set { _endDateSelected = value; this.OnPropertyChanged(() => EndDateSelected); }
        }

        /// <summary>
        /// Defaults to tomorrow's date in the current culture's short date format.
        /// </summary>
        private string _endDate = DateTime.Now.AddDays(1).ToShortDateString();
        public string EndDate
        {
            get { return _endDate; }
            set { _endDate = value; this.OnPropertyChanged(() => EndDate); }
        }

        private string _expression;
        public string Expression
        {
            get
            {
                // Never returns null: an empty or null value is replaced by an empty string.
                if (string.IsNullOrEmpty(_expression))
                {
                    _expression = string.Empty;
                }
                return _expression;
            }
            set { _expression = value; this.OnPropertyChanged(() => Expression); }
        }

        private List<ScheduleRepetition> _repetition;
        public List<ScheduleRepetition> Repetition
        {
            get
            {
                // Created on first read if absent, though the constructor always assigns a fresh
                // list.
                if (_repetition == null)
                {
                    _repetition = new List<ScheduleRepetition>();
                }
                return _repetition;
            }
            set { _repetition = value; this.OnPropertyChanged(() => Repetition); }
        }

        private ScheduleRepetition _selectedRepetition;

        public ScheduleRepetition SelectedRepetition
        {
            get
            {
                // When nothing has been selected, this creates and keeps a blank
                // ScheduleRepetition that is not one of the items in Repetition.
                if (_selectedRepetition == null)
                {
                    _selectedRepetition = new ScheduleRepetition();
                }
                return _selectedRepetition;
            }
            set { _selectedRepetition = value; this.OnPropertyChanged(() => SelectedRepetition); }
        }


        /// <summary>
        /// Seeds the options in a fixed order, with only "Run Once" selected. The two monthly lists
        /// come from separate GetMonths calls, so ticking a month in one list leaves the other
        /// untouched. RepeatOptionCode is not set for any option.
        /// </summary>
        public ScheduleModel()
        {

            Repetition = new List<ScheduleRepetition>();
            Repetition.Add(new ScheduleRepetition { RepeatOption = "Run Once", IsSelected = true });
            Repetition.Add(new ScheduleRepetition { RepeatOption = "Run Daily", IsSelected = false });
            Repetition.Add(new ScheduleRepetition { RepeatOption = "Run Weekly", RepeatTypesWeekly = GetDays(), IsSelected = false });
            Repetition.Add(new ScheduleRepetition { RepeatOption = "Run Monthly", RepeatTypesMonths_One = GetMonths(), RepeatTypesMonths_Two = GetMonths(), IsSelected = false });
            Repetition.Add(new ScheduleRepetition { RepeatOption = "Repeat Every", IsSelected = false });
        }

        /// <summary>
        /// The culture's MonthNames array can end with an empty entry, which is skipped. ItemId
        /// counts only non-empty names, so a twelve-month calendar yields ids 1 through 12,
        /// starting with the first month.
        /// </summary>
        private List<RepetitionItems> GetMonths()
        {
            List<RepetitionItems> months = new List<RepetitionItems>();
            string[] monthNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.MonthNames;
            int monthsCount = 0;

            foreach (var item in monthNames)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    monthsCount++;
                    months.Add(new RepetitionItems { IsSelected = false, ItemName = item, ItemId = monthsCount });
                }
            }

            return months;
        }
        /// <summary>
        /// Adds one item per DayNames entry, in the array's order. ItemId is never set, so every
        /// day keeps the default 0.
        /// </summary>
        private List<RepetitionItems> GetDays()
        {

            List<RepetitionItems> days = new List<RepetitionItems>();
            string[] dayNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
            foreach (var item in dayNames)
            {
                days.Add(new RepetitionItems { IsSelected = false, ItemName = item });
            }

            return days;
        }

        private DelegateCommand _HelpClickCommand;
        public DelegateCommand HelpClickCommand
        {
            get
            {
                if (_HelpClickCommand == null)
                {
                    // Created once on first access and reused afterwards.
                    _HelpClickCommand = new DelegateCommand(HelpClickAction);
                }

                return _HelpClickCommand;

            }

        }
        /// <summary>
        /// Acts only when the parameter is a string. The string is split on backslash and '#', and
        /// at least three parts are required. The first and third parts are the lookup keys:
        /// "Schedule\Edit#Page" gives GetHelpLink("Schedule", "Page"). A non-blank result is passed
        /// to Process.Start.
        /// </summary>
        private void HelpClickAction(object obj)
        {
            if (obj is string)
            {
                try
                {
                    string objfilePath = obj.ToString();
                    string[] pathsplit = objfilePath.Split('\\', '#');
                    if (pathsplit.Count() > 2)
                    {
                        
                        string pageurl_string = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(pathsplit[0],pathsplit[2]).ToString();

                        if (!string.IsNullOrEmpty(pageurl_string.Trim()))
                        {
                            Process.Start(pageurl_string);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the lookup or launch is logged and swallowed, so the UI does
                    // not see an exception.
                    Logger4Net.WriteException(ex);
                }
            }
        }

    }

    /// <summary>
    /// Plain holder for one repetition choice. Its list getters create empty lists on first read,
    /// so they never return null.
    /// </summary>
    public class ScheduleRepetition
    {
        private string _repeatOption;

        public string RepeatOption
        {
            get { return _repeatOption; }
            set { _repeatOption = value; }
        }
        private string _repeatOptionCode;

        public string RepeatOptionCode
        {
            get { return _repeatOptionCode; }
            set { _repeatOptionCode = value; }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        private List<RepetitionItems> _repeatTypesWeekly;

        public List<RepetitionItems> RepeatTypesWeekly
        {
            get
            {
                if (_repeatTypesWeekly == null)
                {
                    _repeatTypesWeekly = new List<RepetitionItems>();
                }
                return _repeatTypesWeekly;
            }
            set { _repeatTypesWeekly = value; }
        }

        private List<RepetitionItems> _repeatTypesMonthly_One;

        public List<RepetitionItems> RepeatTypesMonths_One
        {
            get
            {
                if (_repeatTypesMonthly_One == null)
                {
                    _repeatTypesMonthly_One = new List<RepetitionItems>();
                }
                return _repeatTypesMonthly_One;
            }
            set { _repeatTypesMonthly_One = value; }
        }

        private List<RepetitionItems> _repeatTypesMonthly_Two;

        public List<RepetitionItems> RepeatTypesMonths_Two
        {
            get
            {
                if (_repeatTypesMonthly_Two == null)
                {
                    _repeatTypesMonthly_Two = new List<RepetitionItems>();
                }
                return _repeatTypesMonthly_Two;
            }
            set { _repeatTypesMonthly_Two = value; }
        }

    }

    /// <summary>
    /// One selectable entry, such as a weekday or month, in a repetition list.
    /// </summary>
    public class RepetitionItems
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }
        private string _itemName;

        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }
        private int _itemId;

        public int ItemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }

    }

    /// <summary>
    /// Id and text pair.
    /// </summary>
    public class MonthWeeks
    {

        private int _Id;
        private string _Week;
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        public string Week
        {
            get { return _Week; }
            set { _Week = value; }
        }

    }

    /// <summary>
    /// Id and text pair.
    /// </summary>
    public class MonthDays
    {
        private int _Id;
        private string _Day;
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        public string Day
        {
            get { return _Day; }
            set { _Day = value; }
        }

    }

    /// <summary>
    /// Id and text pair.
    /// </summary>
    public class MinuteHour
    {

        private int _Id;
        private string _MinHour;
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        public string MinHour
        {
            get { return _MinHour; }
            set { _MinHour = value; }
        }

    }

    /// <summary>
    /// Adds no members to ObservableCollection.
    /// </summary>
    public class MonthWeeksModelCollection : ObservableCollection<MonthWeeks>
    {
        public MonthWeeksModelCollection()
        {
        }
    }

    public class MinuteHourModelCollection : ObservableCollection<MinuteHour>
    {
        public MinuteHourModelCollection()
        {
        }
    }

    public class MonthDaysModelCollection : ObservableCollection<MonthDays>
    {
        public MonthDaysModelCollection()
        {
        }
    }


    /// <summary>
    /// Quartz job run when a schedule fires. It writes the job's settings to an XML file and starts
    /// the engine process on it.
    /// </summary>
    public class TestPlanJob : IJob
    {
        /// <summary>
        /// Logs through Common.Logging, while the nested Configuration class logs through log4net
        /// directly.
        /// </summary>
        readonly global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger(typeof(TestPlanJob));

        /// <summary>
        /// Marked async but contains no await, so all the work runs synchronously before the
        /// returned task completes.
        /// </summary>
        public async System.Threading.Tasks.Task Execute(
            IJobExecutionContext context)
        {
            try
            {
                // Plain-text trace file kept beside the executing assembly, in addition to the
                // logger.
                string logpath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "schedLog.txt");

                JobDataMap jobDetail = context.JobDetail.JobDataMap;
                if (jobDetail == null)
                {
                    log.InfoFormat(" {0} Job datamap is missing ." , DateTime.Now.ToString());
                    return;
                }
                else
                {
                    // The same map viewed as its DirtyFlagMap base type.
                    DirtyFlagMap<string, object> jobDetail1 = jobDetail;
                    if (jobDetail1 == null)
                    {
                        log.InfoFormat(" {0} Job Configuration is missing ." , DateTime.Now.ToString());
                        return;
                    }
                    else
                    {
                        // GroupName and JobName come from the Quartz job key. The group name later
                        // decides TestPlanType.
                        Configuration configuration = new Configuration() { Data = new List<ConfigurationData>() };

                        configuration.GroupName = context.JobDetail.Key.Group;


                        configuration.JobName = context.JobDetail.Key.Name;

                        configuration.ConnectionString = ConfigSharedData.Instance.ConfigSettings["ConnectionString"];
                        // Int32.Parse throws if the setting is missing or not an integer. The
                        // outer catch then logs it, and no job file is written.
                        configuration.DbType = Int32.Parse(ConfigSharedData.Instance.ConfigSettings["DbType"]);

                        configuration.tabcmd_path = ConfigSharedData.Instance.ConfigSettings["TabCMD_PATH"];


                        // Each data-map value is turned into a string. A null value throws, and
                        // the outer catch ends the run.
                        foreach (var item in jobDetail1.Keys)
                        {
                            configuration.Data.Add(new ConfigurationData() { Key = item, Value = jobDetail1[item].ToString() });
                        }

                        // Serialize returns an empty string on failure, and that empty text is
                        // still written to the job file below.
                        string serializeData = Serialize(configuration);
                        String jobsFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Jobs");
                        if(!Directory.Exists(jobsFolder))
                        {
                            // If the folder cannot be created, the error is logged and execution
                            // continues; the file write below then fails and is logged too.
                            try
                            {
                                Directory.CreateDirectory(jobsFolder); 
                                log.InfoFormat(" {0} Created jobs folder." , DateTime.Now.ToString());
                            }
                            catch(Exception ex)
                            {
                                log.InfoFormat(" {0} Error whil creating Job folder " + ex.Message , DateTime.Now.ToString());
                            }
                        }
                        // The path is Jobs\<JobName>.xml, so each firing of the same job
                        // overwrites its previous file.
                        jobsFolder = Path.Combine(jobsFolder, configuration.JobName + ".xml");

                        try
                        {
                            File.WriteAllText(jobsFolder, serializeData);
                            // Records the timestamp and job file path in the trace file.
                            if (File.Exists(logpath))
                            {
                                File.AppendAllText(logpath, string.Format(" {0} Job File : {1}", Environment.NewLine + DateTime.Now.ToString(), Environment.NewLine + jobsFolder));
                            }
                            else
                            {
                                File.WriteAllText(logpath, string.Format(" {0} Job File : {1}", Environment.NewLine + DateTime.Now.ToString(), Environment.NewLine + jobsFolder));
                            }
                            log.InfoFormat(" {0} Job File Generated " + jobsFolder , DateTime.Now.ToString());
                        }
                        catch (Exception ex)
                        {
                            log.InfoFormat(" {0} Job File generation error" + ex.Message , DateTime.Now.ToString());
                        }

                        string engineDLL = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Engine", "Selvivik.BI.Engine.exe");
                        // Without the engine executable in the Engine subfolder, the run stops
                        // here after logging, and the job file stays on disk.
                        if(!File.Exists(engineDLL))
                        {
                            File.AppendAllText(logpath, Environment.NewLine + string.Format(" {0} Couldn't find engine." + engineDLL, DateTime.Now.ToString()));
                            log.InfoFormat(" {0} Couldn't find engine." + engineDLL , DateTime.Now.ToString());
                            return;
                        }

                        // The path is wrapped in double quotes, with any embedded quotes
                        // backslash-escaped, so a path with spaces reaches the engine as one
                        // argument.
                        ProcessStartInfo pro = new ProcessStartInfo(engineDLL, @"""" + jobsFolder.Replace("\"", "\\\"") + @"""");
                        // The engine is started but not waited on; its exit code and output are
                        // not observed here.
                        Process.Start(pro);
                        File.AppendAllText(logpath, Environment.NewLine + string.Format(" {0} Engine Started. " + engineDLL, DateTime.Now.ToString()));
                        log.InfoFormat(" {0} Engine Started " + engineDLL , DateTime.Now.ToString());
                        Console.WriteLine(serializeData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only the message text; the stack trace is not recorded.
                log.InfoFormat(DateTime.Now.ToString() + " " + ex.Message );
            }
        }

        /// <summary>
        /// Serializes obj with an XmlSerializer built for its runtime type, into memory, and
        /// decodes the bytes as UTF-8. On failure it returns an empty string after logging.
        /// </summary>
        public string Serialize(object obj)
        {
            string result = string.Empty;
            try
            {
                XmlSerializer xmlserializer = new XmlSerializer(obj.GetType());
                var datastream = new MemoryStream();
                xmlserializer.Serialize(datastream, obj);
                datastream.Position = 0;
                result = Encoding.UTF8.GetString(datastream.ToArray());
                datastream.Close();
            }
            catch (Exception exp)
            {
                // XmlSerializer usually wraps the real cause in an InvalidOperationException, so
                // the inner message is logged when present.
                if (exp.InnerException != null)
                {
                    log.InfoFormat(" {0} Unable to serialize" + obj.GetType().FullName + ":  " + exp.InnerException.Message, DateTime.Now.ToString());
                }
                else
                {
                    log.InfoFormat(" {0} Unable to serialize" + obj.GetType().FullName + ":  " + exp.Message , DateTime.Now.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Settings written to the job file. XmlSerializer writes its public read-write properties,
        /// so TestPlanType is included. OracleDriver and soft_type are not set by Execute.
        /// </summary>
        public class Configuration
        {
            private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Configuration));

            TPType _testPlanType;
            public List<ConfigurationData> Data { get; set; }
            public string GroupName { get; set; }
            public string OracleDriver { get; set; }
            public string JobName { get; set; }

            public string ConnectionString { get; set; }

            public string soft_type { get; set; }

            public string tabcmd_path { get; set; }

            public int DbType { get; set; }

            /// <summary>
            /// Each read recomputes the value from GroupName, so a recognised group name overrides
            /// any assigned value, including during serialization. An empty or unrecognised group
            /// leaves the last stored value unchanged.
            /// </summary>
            public TPType TestPlanType
            {
                get
                {
                    SetTPType();

                    return _testPlanType;
                }
                set
                {
                    _testPlanType = value;
                }
            }

            private void SetTPType()
            {
                if (string.IsNullOrEmpty(GroupName))
                {
                    log.InfoFormat(" Group Name is empty." , DateTime.Now.ToString());
                    return;
                }
                // Matching ignores case through ToUpper. Three types accept both spaced and
                // unspaced forms: "Physical Query" becomes "PHYSICAL QUERY" and maps to
                // PhysicalQuery, as does "PhysicalQuery".
                switch (GroupName.ToUpper())
                {
                    case "DASHBOARD":
                        _testPlanType = TPType.Dashboard;
                        break;
                    case "STRESS":
                        _testPlanType = TPType.Stress;
                        break;
                    case "REPORT":
                        _testPlanType = TPType.Report;
                        break;
                    case "UPGRADE":
                        _testPlanType = TPType.Upgrade;
                        break;
                    case "CATALOG":
                        _testPlanType = TPType.Catalog;
                        break;
                    case "PHYSICALQUERY":
                        _testPlanType = TPType.PhysicalQuery;
                        break;
                    case "SUBJECTAREA":
                        _testPlanType = TPType.SubjectArea;
                        break;
                    case "PERFORMANCE":
                        _testPlanType = TPType.Performance;
                        break;
                    case "SECURITY":
                        _testPlanType = TPType.Security;
                        break;
                    case "DATACOMPARE":
                        _testPlanType = TPType.DataCompare;
                        break;
                    case "PHYSICAL QUERY":
                        _testPlanType = TPType.PhysicalQuery;
                        break;
                    case "SUBJECT AREA":
                        _testPlanType = TPType.SubjectArea;
                        break;
                    case "DATA COMPARE":
                        _testPlanType = TPType.DataCompare;
                        break;
                    case "FUNCTIONAL":
                        _testPlanType = TPType.Functional;
                        break;
                    // Unknown group names leave _testPlanType unchanged.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// One key and value copied from the Quartz job data map.
        /// </summary>
        public class ConfigurationData
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

    }
}
