/*
 * Holds run options (comparison flags, timing values, user counts, account names and the selection
 * of result columns) and converts them to and from a single '|'-separated line. ToString writes
 * the options in a fixed field order, and LoadSettings reads them back by position. GetSettings
 * copies an instance by passing it through that line. Several getters repair out-of-range values
 * when they are read, and two pairs of flags clear each other when one of them is set true. Apply
 * and ApplyDistributed rebuild UserList, assigning test cases and impersonated accounts to
 * numbered users based on NoOfUsers and BIUserAccountCollection.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using Selvivik.CommonControls;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Selvivik.Common.Data;
using System.Data;
using System.Windows.Controls;
using System.Windows;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Setters raise change notifications through the base class's OnPropertyChanged. Getters that
    /// repair a value write the field back without raising a notification.
    /// </summary>
    public class PBISettings : SelvivikViewModelBase
    {
        #region members
        /// <summary>
        /// Zero by default. The ParallelReports getter turns any value below 1 into 1, so callers
        /// never read less than 1.
        /// </summary>
        private int _ParallelReports;
        private int _compareRowsCount = 10000;
        private bool _Get_Report_Filters;
        private bool _Get_Report_PDF;
        private bool _Get_Page_PDF = true;
        private bool _Compare_Report_Filters;
        private bool _Comp_Page_List = true;
        private bool _Get_Page_Filters = true;
        private bool _compare_Page_Filters = true;
        private bool _Comp_Visual_List = true;
        private bool _Get_Visual_Filters = true;
        private bool _Compare_Visual_Filters = true;
        private bool _Get_Visual_Data = true;
        /// <summary>
        /// Starts at the enum's default value. LoadSettings also falls back to that default when
        /// field 2 does not parse.
        /// </summary>
        private Selvivik.ArchitectedInterfaces.PBIResultDataType _data_ResultSet;
        private bool _NotifyEmail = true;
        private EPDFCompare _pdfCompare;
        private bool _ignoreDataDifferences;
        /// <summary>
        /// Zero means unset, and the TimeOut getter then fills it from configuration.
        /// </summary>
        private int _timeOut;
        private string _defaultFormat;
        /// <summary>
        /// NoOfUsers, TotalRunTime, MaxThinkTime, RampUpTime and SLA start at 5, 5, 30, 20 and 40.
        /// Apply multiplies NoOfUsers by the number of reports.
        /// </summary>
        private int _NoOfUsers = 5;
        private int _TotalRunTime = 5;
        private int _maxThinkTime = 30;
        private int _rampUpTime = 20;
        private double _sla = 40;
        /// <summary>
        /// Account names that Apply and ApplyDistributed cycle through to give each numbered user
        /// an impersonated account. The list is saved as a ':'-joined field, so a name holding ':'
        /// or '|' would not load back as one entry.
        /// </summary>
        private ObservableCollection<string> bIUserAccountCollection = new ObservableCollection<string>();
        private int _biUserAccountIndex;
        /// <summary>
        /// None starts true and UsersWithPassword false. Likewise UseRandomload starts true and
        /// UseLoadDistribution false, matching the exclusive pairs that the setters keep.
        /// </summary>
        private bool _none = true;
        private bool _usersWithPassword;
        private bool _userandomload = true;
        private bool _useloaddistribution;
        /// <summary>
        /// These three are created by their getters on first read, so a read never returns null
        /// even after null was assigned.
        /// </summary>
        private RLS_PowerBI_ModelCollection _SecurityPowerbiCollection;
        private RLS_PowerBI_Model _Selected_SecurityModel;
        private UserandRoles _UserandRoles;
        #endregion
        public int ParallelReports
        {
            // The clamped value is written back without a notification, so a stored 0 or -3 reads
            // as 1.
            get { if (_ParallelReports < 1) { _ParallelReports = 1; } return _ParallelReports; }
            set { _ParallelReports = value; OnPropertyChanged(() => ParallelReports); }

        }
        public int CompareRowsCount
        {
            get { return _compareRowsCount; }
            set { _compareRowsCount = value; OnPropertyChanged(() => CompareRowsCount); }
        }
        public bool Get_Report_Filters
        {
            get { return _Get_Report_Filters; }
            set { _Get_Report_Filters = value; OnPropertyChanged(() => Get_Report_Filters); }
        }
        public bool Get_Report_PDF
        {
            get { return _Get_Report_PDF; }
            set { _Get_Report_PDF = value; OnPropertyChanged(() => Get_Report_PDF); }
        }
        public bool Get_Page_PDF
        {
            get { return _Get_Page_PDF; }
            set { _Get_Page_PDF = value; OnPropertyChanged(() => Get_Page_PDF); }
        }
        public bool Compare_Report_Filters
        {
            get { return _Compare_Report_Filters; }
            set { _Compare_Report_Filters = value; OnPropertyChanged(() => Compare_Report_Filters); }
        }
        public bool Comp_Page_List
        {
            get { return _Comp_Page_List; }
            set { _Comp_Page_List = value; OnPropertyChanged(() => Comp_Page_List); }
        }
        public bool Get_Page_Filters
        {
            get { return _Get_Page_Filters; }
            set { _Get_Page_Filters = value; OnPropertyChanged(() => Get_Page_Filters); }
        }
        public bool Compare_Page_Filters
        {
            get { return _compare_Page_Filters; }
            set { _compare_Page_Filters = value; OnPropertyChanged(() => Compare_Page_Filters); }
        }
        public bool Comp_Visual_List
        {
            get { return _Comp_Visual_List; }
            set { _Comp_Visual_List = value; OnPropertyChanged(() => Comp_Visual_List); }
        }
        public bool Get_Visual_Filters
        {
            get { return _Get_Visual_Filters; }
            set { _Get_Visual_Filters = value; OnPropertyChanged(() => Get_Visual_Filters); }
        }
        public bool Compare_Visual_Filters
        {
            get { return _Compare_Visual_Filters; }
            set { _Compare_Visual_Filters = value; OnPropertyChanged(() => Compare_Visual_Filters); }
        }
        public bool Get_Visual_Data
        {
            get { return _Get_Visual_Data; }
            set { _Get_Visual_Data = value; OnPropertyChanged(() => Get_Visual_Data); }
        }

        public Selvivik.ArchitectedInterfaces.PBIResultDataType Data_ResultSet
        {
            get { return _data_ResultSet; }
            set { _data_ResultSet = value; OnPropertyChanged(() => Data_ResultSet); }
        }
        public EPDFCompare PdfCompare
        {
            get { return _pdfCompare; }
            set { _pdfCompare = value; OnPropertyChanged(() => PdfCompare); }
        }
        public bool NotifyEmail
        {
            get { return _NotifyEmail; }
            set { _NotifyEmail = value; OnPropertyChanged(() => NotifyEmail); }
        }
        public bool IgnoreDataDifferences
        {
            get { return _ignoreDataDifferences; }
            set { _ignoreDataDifferences = value; OnPropertyChanged(() => IgnoreDataDifferences); }
        }
        public int TimeOut
        {
            get
            {
                if (_timeOut < 1)
                {
                    try
                    {
                        // TryParse writes 0 to the field when the setting is not a number. The
                        // getter then returns 0 and tries the configuration again on the next
                        // read.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch
                    {
                        // Reached only when reading the configuration entry throws. 360 is then
                        // kept on later reads, because it is not below 1.
                        _timeOut = 360; 
                    }
                }
                return _timeOut;
            }
            set { _timeOut = value; OnPropertyChanged(() => TimeOut); }
        }
        public string DefaultFormat
        {
            // Maps null to string.Empty so callers and ToString get a string without a null check.
            get { if (string.IsNullOrEmpty(_defaultFormat)) { _defaultFormat = string.Empty; } return _defaultFormat; }
            set { _defaultFormat = value; OnPropertyChanged(() => DefaultFormat); }
        }
        public int NoOfUsers
        {
            get { return _NoOfUsers; }
            set { _NoOfUsers = value; OnPropertyChanged(() => NoOfUsers); }
        }
        public int TotalRunTime
        {
            get { return _TotalRunTime; }
            set { _TotalRunTime = value; OnPropertyChanged(() => TotalRunTime); }
        }
        public int MaxThinkTime
        {
            get { return _maxThinkTime; }
            set { _maxThinkTime = value; OnPropertyChanged(() => MaxThinkTime); }
        }

        public int RampUpTime
        {
            get { return _rampUpTime; }
            set { _rampUpTime = value; OnPropertyChanged(() => RampUpTime); }
        }
        public double SLA
        {
            // Reads below 1 are raised to 1 and stored. For example, after assigning 0.5 the next
            // read returns 1.
            get { if (_sla < 1) { _sla = 1; } return _sla; }
            // Values of zero or below, and values equal to the current one, are dropped without a
            // notification, so assigning 0 or -5 keeps the previous SLA.
            set { if (value > 0 && _sla != value) { _sla = value; OnPropertyChanged(() => SLA); } }
        }
        /// <summary>
        /// Excluded from Newtonsoft.Json serialization. The account list travels instead in field
        /// 28 of the ToString line.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<string> BIUserAccountCollection
        {
            get { return bIUserAccountCollection; }
            set { bIUserAccountCollection = value; OnPropertyChanged(() => BIUserAccountCollection); }
        }
        [JsonIgnore]
        public int biUserAccountIndex
        {
            get { return _biUserAccountIndex; }
            set { _biUserAccountIndex = value; OnPropertyChanged(() => biUserAccountIndex); }
        }
        public bool None
        {
            get { return _none; }
            // Setting true clears UsersWithPassword, while setting false leaves it unchanged, so
            // both can be false. The nested setter does not recurse back, because it only touches
            // None when it is given true.
            set { _none = value; if (value == true) { UsersWithPassword = false; } OnPropertyChanged(() => None); }
        }
        public bool UsersWithPassword
        {
            get { return _usersWithPassword; }
            // Mirrors None: setting this to true sets None to false.
            set { _usersWithPassword = value; if (value == true) { None = false; } OnPropertyChanged(() => UsersWithPassword); }
        }
        public bool UseLoadDistribution
        {
            get { return _useloaddistribution; }
            set
            {
                _useloaddistribution = value;
                if (value == true)
                {
                    // Keeps the two load modes exclusive, and UseRandomload's setter does the
                    // reverse. The recursion stops because the inner call receives false.
                    UseRandomload = false;
                }
                OnPropertyChanged(() => UseLoadDistribution);
            }
        }
        [JsonIgnore]
        public RLS_PowerBI_ModelCollection SecurityPowerbiCollection { get { if (_SecurityPowerbiCollection == null) { _SecurityPowerbiCollection = new RLS_PowerBI_ModelCollection(); } return _SecurityPowerbiCollection; }
            set { _SecurityPowerbiCollection = value; OnPropertyChanged(() => SecurityPowerbiCollection); }
         }

        public RLS_PowerBI_Model Selected_SecurityModel
        {
            // A fresh default model is returned when none is selected, so ToString can always read
            // its Id.
            get { if (_Selected_SecurityModel == null) { _Selected_SecurityModel = new RLS_PowerBI_Model(); } return _Selected_SecurityModel; }
            set { _Selected_SecurityModel = value; OnPropertyChanged(() => Selected_SecurityModel); }
        }
        /// <summary>
        /// Created on demand, so ToString and LoadSettings can read UserName, Roles and Email even
        /// after null was assigned.
        /// </summary>
        public UserandRoles UserandRoles { get { if (_UserandRoles == null) { _UserandRoles = new UserandRoles(); } return _UserandRoles; }
            set { _UserandRoles = value; OnPropertyChanged(() => UserandRoles); 
            }
        }
        public bool UseRandomload
        {
            get { return _userandomload; }
            set
            {
                _userandomload = value;
                if (value == true)
                {
                    UseLoadDistribution = false;
                }
                OnPropertyChanged(() => UseRandomload);
            }
        }
        /// <summary>
        /// Excluded from JSON. The ids of the selected columns are saved instead as field 27 of the
        /// ToString line.
        /// </summary>
        [JsonIgnore]
        public GroupCollection GroupCollection
        {
            get { return _groupCollection; }
            set { _groupCollection = value; OnPropertyChanged(() => GroupCollection); }
        }
        /// <summary>
        /// Filled by Apply and ApplyDistributed with one User entry per user per assigned test
        /// case.
        /// </summary>
        [JsonIgnore]
        public UserCollection UserList
        {
            get { return _userList; }
            set { _userList = value; OnPropertyChanged(() => UserList); }
        }

        /// <summary>
        /// Field initializers run before the constructor body. This collection therefore exists
        /// when the constructor adds to it, even though it is declared after the properties.
        /// </summary>
        private GroupCollection _groupCollection = new GroupCollection();
        private UserCollection _userList = new UserCollection();

        public PBISettings()
        {

            // Ten result columns with ids 1 to 10, all selected; ids 1 and 7 have IsEnabled false.
            // Field 27 stores these ids, so they must stay stable for a saved line to restore the
            // same selection.
            GroupCollection.Add(new Group() { Id = 1, GroupType = eGroup.AverageRuntime, Name = "Average Runtime in sec", IsSelected = true, IsEnabled = false });
            GroupCollection.Add(new Group() { Id = 2, GroupType = eGroup.MinimumRuntime, Name = "Minimum Runtime in sec", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 3, GroupType = eGroup.MaximumRuntime, Name = "Maximum Runtime in sec", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 4, GroupType = eGroup.RunCount, Name = "RunCount", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 5, GroupType = eGroup.NumberOfFailures, Name = "Number of Failures", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 6, GroupType = eGroup.TotalTimeouts, Name = "SLA Failures", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 7, GroupType = eGroup.LoginTimeOuts, Name = "Login Failures", IsSelected = true, IsEnabled = false });
            GroupCollection.Add(new Group() { Id = 8, GroupType = eGroup.Message, Name = "Status Message", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 9, GroupType = eGroup.WebResponseCodes, Name = "Web Response Code", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 10, GroupType = eGroup.WebResponseDetails, Name = "Web Response Details", IsSelected = true, IsEnabled = true });
        }

        /// <summary>
        /// Rebuilds the column selection from the ids in field 27. Every column is first
        /// deselected, then each id that parses and matches a column is selected again. A null
        /// array changes nothing, and empty entries and unknown ids are skipped. An id that is not
        /// a number is logged and skipped without stopping the rest. For example, "2:5" leaves only
        /// columns 2 and 5 selected.
        /// </summary>
        private void LoadSelectedGroups(string[] groups)
        {
            if (groups != null)
            {
                // Clearing first makes the saved ids replace the constructor's all-selected
                // default instead of adding to it. This happens even for columns whose IsEnabled
                // is false.
                GroupCollection.ToList().ForEach(x => x.IsSelected = false);
                foreach (string id in groups)
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        try
                        {
                            // int.Parse runs inside the predicate, so a non-numeric id throws here
                            // and is caught for that id alone.
                            Group group = GroupCollection.Where(g => g.Id == int.Parse(id)).FirstOrDefault();
                            if (group != null)
                            {
                                group.IsSelected = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the line that LoadSettings reads: 35 '|'-separated fields in a fixed order, with
        /// booleans as True/False and enums by name. Field positions are the storage format, so a
        /// field must be read in LoadSettings at the same index it is written here. The repairing
        /// getters (ParallelReports, TimeOut, SLA) run while the line is built.
        /// </summary>
        public override string ToString()
        {
            // Stays empty when the collection is null. Field 28 is then empty, and LoadSettings
            // keeps its existing accounts.
            string allbiUserAccount = string.Empty;
            if (BIUserAccountCollection != null)
            {
                allbiUserAccount = string.Join(":", BIUserAccountCollection);
            }
            // RampUpTime (field 20) comes before MaxThinkTime (field 21), and SLA is written with
            // the current culture's decimal separator. PdfCompare is written both as field 13 and
            // as the last field, 34. Any value containing '|' would shift every later field.
            return ParallelReports + "|" + CompareRowsCount + "|" + Data_ResultSet + "|" + Get_Report_Filters + "|" + Get_Report_PDF + "|" +
                   Compare_Report_Filters + "|" + Comp_Page_List + "|" + Get_Page_Filters + "|" + Compare_Page_Filters + "|" + Comp_Visual_List
                   + "|" + Get_Visual_Filters + "|" + Compare_Visual_Filters + "|" + Get_Visual_Data + "|" + PdfCompare + "|" + NotifyEmail + "|" +
                   IgnoreDataDifferences + "|" + TimeOut + "|" + DefaultFormat + "|" + NoOfUsers + "|" + TotalRunTime + "|" + RampUpTime +
                   "|" + MaxThinkTime + "|" + SLA + "|" + None + "|" + UsersWithPassword + "|" + UseRandomload + "|" + UseLoadDistribution +
                   "|" + string.Join(":", GroupCollection.Where(s => s.IsSelected == true).Select(g => g.Id)) + "|" + allbiUserAccount + "|" + UserandRoles.UserName +"|" + UserandRoles.Roles +
                   "|" + Selected_SecurityModel.Id + "|" + UserandRoles.Email + "|" + Get_Page_PDF + "|" + PdfCompare;

        }
        /// <summary>
        /// Rebuilds UserList so that each of NoOfUsers users, numbered from 1, gets reportIds.Count
        /// test-case entries. Reports are taken round-robin, and each user is paired with an
        /// account from BIUserAccountCollection. A null or empty reportIds leaves UserList empty.
        /// </summary>
        public void Apply(List<string> reportIds)
        {
            UserList.Clear();
            if (reportIds != null && reportIds.Count > 0)
            {
                // For example, 3 users and reports [A,B] give a totalCount of 6, so reportlist
                // becomes A,B,A,B,A,B.
                int totalCount = NoOfUsers * reportIds.Count;
                List<string> reportlist = new List<string>();
                // Repeats reportIds in order until exactly totalCount entries exist, with the
                // inner check stopping partway through a pass. When NoOfUsers is 0 or less, the
                // loop does not run.
                while (reportlist.AsEnumerable().Count() < totalCount)
                {
                    if (reportIds.Count <= 0)
                    {
                        break;
                    }
                    foreach (string item in reportIds)
                    {
                        if (reportlist.AsEnumerable().Count() >= totalCount)
                        {
                            break;
                        }
                        reportlist.Add(item);
                    }
                }
                List<string> userlist = new List<string>();
                // Cycles the accounts up to NoOfUsers entries; for example, accounts [x,y] with 5
                // users give x,y,x,y,x. With no accounts, userlist stays empty and every user gets
                // an empty impersonation name.
                while (userlist.AsEnumerable().Count() < NoOfUsers)
                {
                    if (BIUserAccountCollection.AsEnumerable().Count() <= 0)
                    {
                        break;
                    }
                    foreach (string item in BIUserAccountCollection.AsEnumerable())
                    {
                        if (userlist.AsEnumerable().Count() >= NoOfUsers)
                        {
                            break;
                        }
                        userlist.Add(item);
                    }
                }
                // index walks reportlist across all users without resetting. Each user therefore
                // normally takes the next reportIds.Count entries, which is every report once.
                int index = 0;
                for (int i = 1; i < NoOfUsers + 1; i++)
                {
                    for (int j = 0; j < reportIds.Count; j++)
                    {
                        string reportId = reportlist[index];
                        List<string> reportUsedIds = new List<string>();
                        List<string> passedUsers = new List<string>();

                        string imp_user = string.Empty;
                        // User i takes the (i-1)th collected account. When fewer accounts than
                        // users were collected, the name stays empty.
                        if (userlist.Count >= i)
                        {
                            imp_user = userlist[i - 1].ToString();
                        }
                        if (userlist.Count <= 0)
                        {
                            reportUsedIds = UserList.Where(r => r.UserId == i && r.RunId == 1 && r.RunIndex == eRun.Run1).Select(r => r.TcId).ToList().AsEnumerable().ToList();
                        }
                        else
                        {
                            // passedUsers holds every test case already assigned to any user with
                            // the same account, compared after trimming. reportUsedIds holds only
                            // the test cases of user i.
                            passedUsers = UserList.Where(r => r.RunId == 1 && r.RunIndex == eRun.Run1 && r.impUser.Trim() == imp_user.Trim()).Select(r => r.TcId).ToList().AsEnumerable().ToList();
                            reportUsedIds = UserList.Where(r => r.UserId == i && r.RunId == 1 && r.RunIndex == eRun.Run1).Select(r => r.TcId).ToList().AsEnumerable().ToList();
                        }
                        // While the account has fewer assignments than there are reports, reports
                        // it already has are skipped. After that, only reports user i already has
                        // are skipped. With no accounts, passedUsers is empty, so this branch runs
                        // and nothing is skipped. Trace with reports [A,B], 3 users and one
                        // account x: user 1 gets A and B; for user 2, x already holds A and B, so
                        // only user 2's own list is checked and it again gets A, then B.
                        if (passedUsers.Count < reportIds.Count)
                        {
                            while (passedUsers != null && 1 <= reportIds.Count && passedUsers.Contains(reportId))
                            {
                                index = index + 1;
                                // Wraps index back to the start of reportlist, so the search for
                                // an unused report is circular.
                                if (index > reportlist.AsEnumerable().Count() - 1)
                                {
                                    index = 0;
                                }
                                reportId = reportlist[index];
                            }
                        }
                        else
                        {
                            while (reportUsedIds != null && 1 <= reportIds.Count && reportUsedIds.Contains(reportId))
                            {
                                index = index + 1;
                                if (index > reportlist.AsEnumerable().Count() - 1)
                                {
                                    index = 0;
                                }
                                reportId = reportlist[index];
                            }
                        }
                        // RunIndex and RunId are fixed at Run1 and 1, and UserId is the user
                        // number starting at 1.
                        UserList.Add(new User() { RunIndex = eRun.Run1, RunId = 1, TcId = reportId, UserId = i, impUser = imp_user });
                        // Moves past the chosen entry, wrapping at the end, so the next slot
                        // starts from the following report.
                        index = index + 1;
                        if (index > reportlist.AsEnumerable().Count() - 1)
                        {
                            index = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds UserList from per-report user counts. Each report gets its own users numbered 1
        /// to its Model.NoOfUsers, and user i impersonates the i-th name of an account list cycled
        /// to the largest such count. Example: R1 with 2 users, R2 with 3 and accounts [x,y] give
        /// the list x,y,x and the entries R1:(1,x),(2,y) and R2:(1,x),(2,y),(3,x).
        /// </summary>
        public void ApplyDistributed(List<PBITestCaseBaseRunModel> reports)
        {
            // Max throws on an empty reports list before UserList is cleared, so the previous
            // assignment then remains.
            int reportsNoOfUsers = reports.Select(r => r.Model.NoOfUsers).Max();
            int userNoOfUsers = reports.Select(r => r.Model.NoOfUsers).Sum();
            UserList.Clear();
            List<string> userlist = new List<string>();
            while (userlist.AsEnumerable().Count() < reportsNoOfUsers)
            {
                if (BIUserAccountCollection.AsEnumerable().Count() <= 0)
                {
                    break;
                }
                foreach (string item in BIUserAccountCollection.AsEnumerable())
                {
                    if (userlist.AsEnumerable().Count() >= reportsNoOfUsers)
                    {
                        break;
                    }
                    userlist.Add(item);
                }
            }
            foreach (PBITestCaseBaseRunModel tc in reports)
            {
                // User numbers restart at 1 for each report, so the same UserId appears under
                // several test case ids.
                for (int i = 1; i < tc.Model.NoOfUsers + 1; i++)
                {
                    string imp_user = string.Empty;
                    if (userlist.Count >= i)
                    {
                        imp_user = userlist[i - 1].ToString();
                    }
                    UserList.Add(new User() { RunIndex = eRun.Run1, RunId = 1, TcId = tc.Model.Test_CaseId, UserId = i, impUser = imp_user });
                }
            }
        }

        /// <summary>
        /// Restores the settings from a ToString line. Fields 0 and 1 are required, and every later
        /// field is read only if the line is long enough, so shorter lines load their leading
        /// fields. Any parse error is logged and stops loading at that field, while fields already
        /// assigned keep their new values.
        /// </summary>
        /// <summary>A copy of these settings.</summary>
        public PBISettings GetSettings()
        {
            // Only what the ToString line carries is copied. UserList, SecurityPowerbiCollection,
            // biUserAccountIndex and name_with_license start fresh in the copy. The saved security
            // model id takes effect only if the new instance's collection already holds models.
            PBISettings copy = new PBISettings();
            copy.LoadSettings(ToString());
            return copy;
        }

        /// <summary>The licensed user name the settings are saved under.</summary>
        public string name_with_license { get; set; }

        /// <summary>
        /// Assigns through the property setters, so each field raises a notification, and the SLA
        /// rule and the exclusive flag pairs apply while loading. A null or empty line changes
        /// nothing.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!string.IsNullOrEmpty(settings))
                {
                    // Fields are matched only by position; an empty numeric field makes Convert
                    // throw and ends loading at that field.
                    string[] values = settings.Split('|');
                    ParallelReports = Convert.ToInt32(values[0]);
                    CompareRowsCount = Convert.ToInt32(values[1]);
                    if (values.Length > 2)
                    {
                        Selvivik.ArchitectedInterfaces.PBIResultDataType result;
                        // Parsing ignores case. An unknown name leaves result at the enum's
                        // default, which is still assigned instead of stopping the load.
                        Enum.TryParse(values[2], true, out result);
                        Data_ResultSet = result;
                    }
                    if (values.Length > 3)
                    {
                        Get_Report_Filters = Convert.ToBoolean(values[3]);
                    }
                    if (values.Length > 4)
                    {
                        Get_Report_PDF = Convert.ToBoolean(values[4]);
                    }
                    if (values.Length > 5)
                    {
                        Compare_Report_Filters = Convert.ToBoolean(values[5]);
                    }
                    if (values.Length > 6)
                    {
                        Comp_Page_List = Convert.ToBoolean(values[6]);
                    }
                    if (values.Length > 7)
                    {
                        Get_Page_Filters = Convert.ToBoolean(values[7]);
                    }
                    if (values.Length > 8)
                    {
                        Compare_Page_Filters = Convert.ToBoolean(values[8]);
                    }
                    if (values.Length > 9)
                    {
                        Comp_Visual_List = Convert.ToBoolean(values[9]);
                    }
                    if (values.Length > 10)
                    {
                        Get_Visual_Filters = Convert.ToBoolean(values[10]);
                    }
                    if (values.Length > 11)
                    {
                        Compare_Visual_Filters = Convert.ToBoolean(values[11]);
                    }
                    if (values.Length > 12)
                    {
                        Get_Visual_Data = Convert.ToBoolean(values[12]);
                        if (values.Length > 13)
                        {
                            // Unlike field 2, an unknown name here throws and ends the load.
                            PdfCompare = (EPDFCompare)Enum.Parse(typeof(EPDFCompare), values[13].ToString());
                        }
                        if (values.Length > 14)
                        {
                            NotifyEmail = Convert.ToBoolean(values[14]);
                        }
                        if (values.Length > 15)
                        {
                            IgnoreDataDifferences = Convert.ToBoolean(values[15]);
                        }
                        if (values.Length > 16)
                        {
                            // A saved value of 0 or less is stored, but the getter then falls back
                            // to configuration when the value is read.
                            TimeOut = Convert.ToInt32(values[16]);
                        }
                        if (values.Length > 17)
                        {
                            DefaultFormat = values[17];
                        }
                        if (values.Length > 18)
                        {
                            NoOfUsers = Convert.ToInt32(values[18]);
                        }
                        if (values.Length > 19)
                        {
                            TotalRunTime = Convert.ToInt32(values[19]);
                        }
                        if (values.Length > 20)
                        {
                            RampUpTime = Convert.ToInt32(values[20]);
                        }

                        if (values.Length > 21)
                        {
                            MaxThinkTime = Convert.ToInt32(values[21]);
                        }
                        if (values.Length > 22)
                        {
                            // Parsed with the current culture, the same culture ToString writes
                            // with. A value of 0 or below is ignored by the SLA setter.
                            SLA = Convert.ToDouble(values[22]);
                        }
                        if (values.Length > 23)
                        {
                            // Fields are applied in order: a saved True for None clears
                            // UsersWithPassword before field 24 is applied, and a True in field 24
                            // then clears None again. Fields 25 and 26 interact the same way.
                            None = Convert.ToBoolean(values[23]);
                        }
                        if (values.Length > 24)
                        {
                            UsersWithPassword = Convert.ToBoolean(values[24]);
                        }
                        if (values.Length > 25)
                        {
                            UseRandomload = Convert.ToBoolean(values[25]);;
                        }
                        if (values.Length > 26)
                        {
                            UseLoadDistribution = Convert.ToBoolean(values[26]);
                        }
                        if (values.Length > 27)
                        {
                            // An empty field 27 splits into one empty entry, which deselects every
                            // column.
                            LoadSelectedGroups(values[27].Split(':'));
                        }
                        if (values.Length > 28)
                        {
                            string allBIUserAccounts = values[28];
                            // An empty field keeps the current accounts instead of clearing them.
                            if (!String.IsNullOrEmpty(allBIUserAccounts))
                            {
                                BIUserAccountCollection = new ObservableCollection<string>(allBIUserAccounts.Split(':'));
                            }
                        }
                    }
                    if (values.Length > 29 && values[29] != null)
                    {
                        // A new UserandRoles replaces the current one, so the roles and email from
                        // fields 30 and 32 attach to the loaded user name.
                        UserandRoles = new UserandRoles();
                        UserandRoles.UserName = values[29].ToString();
                    }
                    if (values.Length > 30 && values[30] != null)
                    {
                        UserandRoles.Roles = values[30].ToString();
                    }
                    if (values.Length > 31 && values[31] != null)
                    {
                        // The id is matched only against models already present, so
                        // SecurityPowerbiCollection must be filled before LoadSettings is called
                        // for field 31 to select a model.
                        if (SecurityPowerbiCollection.Count() > 0)
                        {
                            try
                            {
                                // int.Parse runs inside the predicate. A non-numeric id, or a
                                // failure in the user lookup, is logged here without ending the
                                // load, so fields 32 and 33 are still read.
                                Selected_SecurityModel = SecurityPowerbiCollection.Where(p => p.Id.Equals(int.Parse(values[31].ToString()))).FirstOrDefault();
                                if (!string.IsNullOrEmpty(UserandRoles.UserName))
                                {
                                    // Replaces the user from field 29 with the matching entry of
                                    // the selected model, comparing names without regard to case.
                                    // When none matches, null is stored, the next read of
                                    // UserandRoles creates an empty one, and that one receives the
                                    // email from field 32.
                                    UserandRoles = Selected_SecurityModel.UsersList.Where(p => p.UserName.Equals(UserandRoles.UserName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                        }
                    }
                    if (values.Length > 32 && values[32] != null)
                    {
                        UserandRoles.Email = values[32].ToString();
                    }
                    if (values.Length > 33 && values[33] != null)
                    {
                        // The last field read. The trailing PdfCompare written by ToString is not
                        // read back, because field 13 has already set it.
                        Get_Page_PDF = Convert.ToBoolean(values[33]);
                    }
                }
            }
            catch (Exception ex)
            {
                // A line without any '|' fails here when field 1 is read, after ParallelReports
                // has already been set from field 0.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
    }
}
