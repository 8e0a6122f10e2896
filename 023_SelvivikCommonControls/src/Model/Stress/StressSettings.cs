/*
 * Keeps a stress test's settings as a bindable view model: the run count and users per run, pages
 * per visit, think time, timeout, SLA, the selected result columns, the cache purge choice, the
 * admin connection and user, the account mode and the PDF export type. The constructor seeds the
 * fixed lookup lists and a default run list. Apply turns the runs into UserList rows that pair
 * each simulated user with report ids and an impersonated account. ToString writes the settings as
 * a pipe-delimited string and LoadSettings reads it back by position, so both must keep the same
 * field order. GetRandomUser draws an account from BIUserAccountCollection.
 */
using Selvivik.Common;
using Selvivik.Entities;

using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using Selvivik.Common.Logging;
using System.Text;
using Selvivik.Data;

namespace Selvivik.CommonControls.Model.Stress
{
    public class StressSettings : SelvivikViewModelBase
    {
        /// <summary>
        /// Starts at 1 so the constructor's SetUserCollection builds one run; the TotalRuns setter
        /// keeps it at 1 or 2.
        /// </summary>
        private int _totalRuns = 1;
        private int _timeOut;
        private int _minPagesPerVisit = 1;
        private bool _NotifyEmail = true;
        private int _maxThinkTime = 30;
        private double _sla = 40;
        private bool _isApplied;
        private bool _isActAs = false;
        /// <summary>
        /// Replaced as a whole by SetUserCollection, and cleared then refilled by LoadSettings;
        /// Apply reads each RunItem's UserCount and indexes.
        /// </summary>
        private RunItemCollection _runCollection = new RunItemCollection();
        private bool _isImpersonate = true;

        [JsonIgnore]
        public RunItemCollection RunCollection
        {
            get
            {
                return _runCollection;
            }
            set
            {
                _runCollection = value;
                OnPropertyChanged(() => RunCollection);
            }
        }

        private bool _Clear_AddtionalCookies = false;

        private PurgeModel _selectedPurgeModel;
        private string _admin_connection;
        private string _admin_user;
        private BIModel _adminUser;
        int _biUserAccountIndex;
        private bool _usersWithPassword;
        private bool _usersOnly;
        private UserCollection _userList = new UserCollection();
        private int _rampUpTime = 20;
        private PurgeCollection _purgeSettings = new PurgeCollection();
        /// <summary>
        /// Left null until MicroExportPDF_Type is first read, which then fills it from the PDF type
        /// list.
        /// </summary>
        MicroExportPDFType _MicroExportPDFType;

        #region Properties

        /// <summary>
        /// Rebuilding the runs on a change discards user counts edited or loaded earlier, which is
        /// why LoadSettings sets this before it reloads RunCollection.
        /// </summary>
        public int TotalRuns
        {
            get
            {
                // A stored value below 1 is written back as 1, so reads never return less than one
                // run.
                if (_totalRuns < 1)
                {
                    _totalRuns = 1;
                }
                return _totalRuns;
            }
            set
            {
                // Accepts only 1 or 2 and only a real change; setting 3, 0 or the current value
                // does nothing, so no notification fires and the runs are not rebuilt.
                if (_totalRuns != value && value <= 2 && value > 0)
                {
                    _totalRuns = value;

                    OnPropertyChanged(() => TotalRuns);
                    SetUserCollection();
                }
            }
        }

        public int MinPagesPerVisit
        {
            get
            {
                // The setter stores any value, including 0 or negatives, but reads are raised to
                // at least 1; Apply multiplies users by this value and treats it as pages per
                // user.
                if (_minPagesPerVisit < 1)
                {
                    _minPagesPerVisit = 1;
                }
                return _minPagesPerVisit;
            }
            set
            {
                _minPagesPerVisit = value;
                OnPropertyChanged(() => MinPagesPerVisit);
            }
        }

        public int TimeOut
        {
            get
            {
                // A stored value below 1 means no timeout has been set, so each read tries the
                // shared "CommonTimeOut" config entry again.
                if (_timeOut < 1)
                {
                    try
                    {
                        // If the entry's text is not an integer, TryParse stores 0, so this read
                        // returns 0 and the next read tries the config again.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch
                    {
                        // Reached only when reading or converting the config entry throws; 360
                        // then stays as the stored timeout.
                        _timeOut = 360;
                    }
                }
                return _timeOut;
            }
            set
            {
                _timeOut = value;
                OnPropertyChanged(() => TimeOut);
            }
        }

        public bool NotifyEmail
        {
            get { return _NotifyEmail; }
            set
            {
                _NotifyEmail = value;
                OnPropertyChanged(() => NotifyEmail);
            }
        }

        public int MaxThinkTime
        {
            get { return _maxThinkTime; }
            set
            {
                _maxThinkTime = value;
                OnPropertyChanged(() => MaxThinkTime);
            }
        }

        public double SLA
        {
            get
            {
                // The setter accepts any positive value, but a stored value under 1 reads as 1:
                // setting 0.5 stores 0.5, and the next read overwrites it with 1.
                if (_sla < 1)
                {
                    _sla = 1;
                }
                return _sla;
            }
            set
            {
                if (value > 0 && _sla != value)
                {
                    _sla = value;
                    OnPropertyChanged(() => SLA);
                }
            }
        }

        /// <summary>
        /// Set to true at the end of every Apply call, even when no report ids were given.
        /// </summary>
        public bool IsApplied
        {
            get { return _isApplied; }
            set
            {
                _isApplied = value;
                OnPropertyChanged(() => IsApplied);
            }
        }

        public bool IsActAs
        {
            get { return _isActAs; }
            set
            {
                _isActAs = value;
                OnPropertyChanged(() => IsActAs);
            }
        }

        public bool IsImpersonate
        {
            get { return _isImpersonate; }
            set
            {
                _isImpersonate = value;
                OnPropertyChanged(() => IsImpersonate);
            }
        }

        public bool Clear_AddtionalCookies
        {
            get { return _Clear_AddtionalCookies; }
            set
            {
                _Clear_AddtionalCookies = value;
                OnPropertyChanged(() => Clear_AddtionalCookies);
            }
        }

        [JsonIgnore]
        public UserCollection UserList
        {
            get { return _userList; }
            set
            {
                _userList = value;
                OnPropertyChanged(() => UserList);
            }
        }

        public int RampUpTime
        {
            get
            {
                return _rampUpTime;
            }
            set
            {
                _rampUpTime = value;
                OnPropertyChanged(() => RampUpTime);
            }
        }

        [JsonIgnore]
        public PurgeCollection PurgeSettings
        {
            get { return _purgeSettings; }
            set
            {
                _purgeSettings = value;
                OnPropertyChanged(() => PurgeSettings);
            }
        }

        public PurgeModel SelectedPurgeModel
        {
            get { return _selectedPurgeModel; }
            set
            {
                _selectedPurgeModel = value;
                OnPropertyChanged(() => SelectedPurgeModel);
                SetPurgeVisibility(value);
            }
        }

        /// <summary>
        /// Purge entry Id 2 is the one that needs an admin user, so the admin controls bound to
        /// Visibility are shown only for it; a null selection leaves Visibility unchanged.
        /// </summary>
        private void SetPurgeVisibility(PurgeModel value)
        {
            if (value != null)
            {
                if (value.Id == 2) Visibility = Visibility.Visible;
                else Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Its setter raises no change notification; LoadSettings replaces this list with the
        /// children of the matched connection, and AdminUser picks from it.
        /// </summary>
        [JsonIgnore]
        public BIModelCollection UserCollection
        {
            get { return _userCollection; }
            set { _userCollection = value; }
        }

        public string Admin_Connection
        {
            get
            {
                // A null or empty stored value reads back as an empty string, and the read is
                // trimmed while the field keeps whatever was set.
                if (string.IsNullOrEmpty(_admin_connection))
                {
                    _admin_connection = string.Empty;
                }
                return _admin_connection.Trim();
            }
            set
            {
                _admin_connection = value;
                OnPropertyChanged(() => Admin_Connection);
            }
        }

        public string Admin_User
        {
            get
            {
                if (string.IsNullOrEmpty(_admin_user))
                {
                    _admin_user = string.Empty;
                }
                return _admin_user.Trim();
            }
            set
            {
                _admin_user = value;
                OnPropertyChanged(() => Admin_User);
            }
        }

        /// <summary>
        /// Not serialized itself; ToString writes its Mapping and Name, and LoadSettings finds it
        /// again by Name in UserCollection.
        /// </summary>
        [JsonIgnore]
        public BIModel AdminUser
        {
            get
            {
                // With no user chosen, the first entry of UserCollection is used and kept; an
                // empty list leaves it null.
                if (_adminUser == null)
                {
                    _adminUser = UserCollection.FirstOrDefault();
                }
                return _adminUser;
            }
            set
            {
                // Setting a user copies its Name into Admin_Connection and its ActualUserName into
                // Admin_User; setting null leaves both strings as they were, and the next read
                // falls back to the first user again.
                _adminUser = value;
                if (value != null)
                {
                    Admin_Connection = value.Name;
                    Admin_User = value.ActualUserName;
                }
            }
        }

        /// <summary>
        /// The pool of account names that Apply hands out to simulated users in turn and
        /// GetRandomUser draws from at random.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<string> BIUserAccountCollection
        {
            get { return bIUserAccountCollection; }
            set
            {
                bIUserAccountCollection = value;
                OnPropertyChanged(() => BIUserAccountCollection);
            }
        }

        [JsonIgnore]
        public int biUserAccountIndex
        {
            get { return _biUserAccountIndex; }
            set
            {
                _biUserAccountIndex = value;
                OnPropertyChanged(() => biUserAccountIndex);
            }
        }

        private bool _none = true;
        private ObservableCollection<string> bIUserAccountCollection = new ObservableCollection<string>();

        /// <summary>
        /// Starts true; LoadSettings sets the mode read from the string to true without clearing
        /// the others, and ToString gives UsersOnly first, then UsersWithPassword, else writes
        /// "None".
        /// </summary>
        public bool None
        {
            get
            {
                return _none;
            }
            set
            {
                _none = value;
                OnPropertyChanged(() => None);
            }
        }

        public bool UsersWithPassword
        {
            get { return _usersWithPassword; }
            set
            {
                _usersWithPassword = value;
                OnPropertyChanged(() => UsersWithPassword);
            }
        }

        public bool UsersOnly
        {
            get
            {
                return _usersOnly;
            }
            set
            {
                _usersOnly = value;
                OnPropertyChanged(() => UsersOnly);
            }
        }

        private Visibility _visibility = Visibility.Collapsed;
        private BIModelCollection _userCollection = new BIModelCollection();

        [JsonIgnore]
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged(() => Visibility);
            }
        }

        #region Micro Overall Results Export - PDF Type

        private MicroExportPDFTypeCollection _MicroExportPDFTypeCollection = new MicroExportPDFTypeCollection();
        /// <summary>
        /// One shared generator for GetRandomUser, so repeated calls draw from a single sequence.
        /// </summary>
        private Random random = new Random();

        [JsonIgnore]
        public MicroExportPDFTypeCollection MicroExportPDFType_Collection
        {
            get { return _MicroExportPDFTypeCollection; }
            set
            {
                _MicroExportPDFTypeCollection = value;
                OnPropertyChanged(() => MicroExportPDFType_Collection);
            }
        }

        public MicroExportPDFType MicroExportPDF_Type
        {
            get
            {
                // A null type falls back to the first entry, "Grid" once the constructor has run,
                // so ToString can read its Type.
                if (_MicroExportPDFType == null)
                    _MicroExportPDFType = MicroExportPDFType_Collection.FirstOrDefault();

                return _MicroExportPDFType;
            }
            set
            {
                _MicroExportPDFType = value;
                OnPropertyChanged(() => MicroExportPDF_Type);
            }
        }

        #endregion
        #endregion

        public StressSettings()
        {
            // Runs before anything else, with _totalRuns at 1, so a new instance holds one run,
            // "Run 1", with 5 users.
            SetUserCollection();
            // Group ids 1 to 11 are what ToString writes for the selected columns and
            // LoadSelectedGroups matches on load; all start selected, and ids 1, 2 and 8 are not
            // enabled.
            GroupCollection.Add(new Group() { Id = 1, GroupType = eGroup.AverageRuntime, Name = "Average Runtime in sec", IsSelected = true, IsEnabled = false });
            GroupCollection.Add(new Group() { Id = 2, GroupType = eGroup.BytesPerSec, Name = "KB per sec", IsSelected = true, IsEnabled = false });
            GroupCollection.Add(new Group() { Id = 3, GroupType = eGroup.MinimumRuntime, Name = "Minimum Runtime in sec", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 4, GroupType = eGroup.MaximumRuntime, Name = "Maximum Runtime in sec", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 5, GroupType = eGroup.RunCount, Name = "RunCount", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 6, GroupType = eGroup.NumberOfFailures, Name = "Number of Failures", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 7, GroupType = eGroup.TotalTimeouts, Name = "SLA Failures", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 8, GroupType = eGroup.LoginTimeOuts, Name = "Login Failures", IsSelected = true, IsEnabled = false });
            GroupCollection.Add(new Group() { Id = 9, GroupType = eGroup.Message, Name = "Status Message", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 10, GroupType = eGroup.WebResponseCodes, Name = "Web Response Code", IsSelected = true, IsEnabled = true });
            GroupCollection.Add(new Group() { Id = 11, GroupType = eGroup.WebResponseDetails, Name = "Web Response Details", IsSelected = true, IsEnabled = true });

            // LoadSettings finds the purge choice by its Name text, so changing these names keeps
            // saved strings from matching, and Id 2 drives SetPurgeVisibility.
            PurgeSettings.Add(new PurgeModel() { Id = 1, Name = "Do not purge cache." });
            PurgeSettings.Add(new PurgeModel() { Id = 2, Name = "Purge all cache before each run - admin user required." });
            PurgeSettings.Add(new PurgeModel() { Id = 3, Name = "Do not use cache for all requests (does not support prompts)." });
            // Goes through the setter, so the default "Do not purge cache." also sets Visibility
            // to Collapsed.
            SelectedPurgeModel = PurgeSettings.FirstOrDefault();

            // LoadSettings matches the saved PDF type by its Type text, so these names must stay
            // as ToString writes them.
            MicroExportPDFType_Collection.Add(new MicroExportPDFType() { Type = "Grid", ID = 1 });
            MicroExportPDFType_Collection.Add(new MicroExportPDFType() { Type = "Graph", ID = 2 });
            if (MicroExportPDF_Type == null) MicroExportPDF_Type = MicroExportPDFType_Collection.FirstOrDefault();

            var m = TreeModelData.Instance.BIConnections;
        }

        /// <summary>
        /// Appends to RunCollection, so LoadSettings clears it first. The number of runs comes from
        /// the string, not from TotalRuns: "5:10" gives Run 1 with 5 users and Run 2 with 10. A
        /// non-numeric count makes int.Parse throw, which LoadSettings catches and logs.
        /// </summary>
        private void LoadUserCollection(string[] values)
        {
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    RunItem runItem = new RunItem()
                    {
                        RunId = (i + 1),
                        Name = "Run " + (i + 1),
                        UserCount = int.Parse(values[i]),
                        RunIndex = (eRun)i
                    };
                    RunCollection.Add(runItem);
                }
                OnPropertyChanged(() => RunCollection);
            }
        }

        /// <summary>
        /// Builds a new list with default counts of five users per step: TotalRuns 2 gives Run 1
        /// with 5 users and Run 2 with 10. Setting RunCollection through the property raises the
        /// change notification.
        /// </summary>
        private void SetUserCollection()
        {
            RunItemCollection collection = new RunItemCollection();
            for (int i = 0; i < _totalRuns; i++)
            {
                int id = i + 1;
                RunItem runModel = new RunItem()
                {
                    RunId = id,
                    Name = "Run " + id,
                    UserCount = id * 5,
                    RunIndex = (eRun)(id - 1)
                };
                collection.Add(runModel);
            }
            RunCollection = collection;
        }

        /// <summary>
        /// Rebuilds UserList as one row per page per simulated user per run. Each run gets
        /// UserCount times MinPagesPerVisit report slots filled by cycling reportIds, and each user
        /// gets the account at their position in a cycled copy of BIUserAccountCollection. When
        /// accounts exist, a user avoids report ids already given in this run to the same account,
        /// or to the same user once the account has used as many rows as there are report ids. With
        /// no report ids, UserList ends empty.
        /// </summary>
        public void Apply(List<int> reportIds)
        {
            UserList.Clear();
            if (reportIds != null && reportIds.Count > 0)
            {
                foreach (var run in RunCollection)
                {
                    // Example: 2 users and 2 pages per visit with reportIds [7, 8, 9] give
                    // repCount 4, and the loop fills idCollection with [7, 8, 9, 7].
                    int repCount = run.UserCount * MinPagesPerVisit;
                    List<int> idCollection = new List<int>();
                    while (idCollection.AsEnumerable().Count() < repCount)
                    {
                        if (reportIds.Count <= 0)
                        {
                            break;
                        }
                        foreach (var repId in reportIds)
                        {
                            if (idCollection.AsEnumerable().Count() >= repCount)
                            {
                                break;
                            }
                            idCollection.Add(repId);
                        }
                    }
                    List<string> impusers = new List<string>();
                    // Cycles the accounts until each user has one: accounts [a, b] and 3 users
                    // give [a, b, a], so users 1 and 3 share account a.
                    while (impusers.AsEnumerable().Count() < run.UserCount)
                    {
                        if (BIUserAccountCollection.AsEnumerable().Count() <= 0)
                        {
                            break;
                        }
                        foreach (string usr in BIUserAccountCollection.AsEnumerable())
                        {
                            if (impusers.AsEnumerable().Count() >= run.UserCount)
                            {
                                break;
                            }
                            impusers.Add(usr);
                        }
                    }
                    // The position in idCollection carries over from one user to the next within a
                    // run and wraps to 0 at the end, so users keep taking fresh slots instead of
                    // all starting at the first report id.
                    int count = 0;
                    for (int i = 1; i < run.UserCount + 1; i++)
                    {
                        List<int> previousTCId = new List<int>();
                        List<int> conflicTc = new List<int>();
                        for (int j = 0, n = MinPagesPerVisit; j < n; j++)
                        {
                            List<int> pickedTC;
                            var userIndex = i;
                            var imp_user = string.Empty;
                            // With no accounts, impusers is empty and imp_user stays empty;
                            // otherwise it holds exactly UserCount entries, so user i gets entry i
                            // - 1.
                            if (impusers.Count() >= userIndex)
                            {
                                imp_user = impusers[userIndex - 1].ToString();
                            }

                            // With no accounts, conflicTc stays the empty list made for this user,
                            // so the skipping below never moves and ids are taken in order.
                            if (impusers.Count() <= 0)
                            {
                                pickedTC = UserList.Where(r => r.RunIndex == run.RunIndex && r.RunId == run.RunId &&
                            r.UserId == userIndex).AsEnumerable().Select(r => r.TcId).ToList();
                            }
                            else
                            {
                                // Report ids already given in this run to any user with the same
                                // account; previousTCId is the ids already given to this same
                                // user.
                                conflicTc = UserList.Where(r => r.RunIndex == run.RunIndex && r.RunId == run.RunId &&
                                 r.impUser.Trim() == imp_user.Trim()).AsEnumerable().Select(r => r.TcId).ToList();

                                previousTCId = UserList.Where(r => r.RunIndex == run.RunIndex && r.RunId == run.RunId &&
                                r.UserId == userIndex).AsEnumerable().Select(r => r.TcId).ToList();
                            }

                            // While the account has fewer rows than there are report ids, skip
                            // past ids it already has; after that, only avoid repeating ids for
                            // this one user.
                            if (conflicTc.Count < reportIds.Count)
                            {
                                if (conflicTc != null && n <= reportIds.Count)
                                {
                                    // Example: reportIds [7, 8, 9], one account a, 2 users, 1
                                    // page: user 1 takes 7; for user 2 conflicTc is [7], slot 1
                                    // holds 8, which is not in it, so user 2 takes 8.
                                    while (conflicTc.Contains(idCollection[count]))
                                    {
                                        count++;
                                        if (count > idCollection.AsEnumerable().Count() - 1)
                                        {
                                            count = 0;
                                        }
                                    }
                                }
                            }

                            else
                            {
                                if (previousTCId != null && n <= reportIds.Count)
                                {
                                    while (previousTCId.Contains(idCollection[count]))
                                    {
                                        count++;
                                        if (count > idCollection.AsEnumerable().Count() - 1)
                                        {
                                            count = 0;
                                        }
                                    }
                                }
                            }
                            // Rows store UserId as the 1-based user number, which the previousTCId
                            // lookup matches on.
                            UserList.Add(new User() { RunIndex = run.RunIndex, RunId = run.RunId, TcId = idCollection[count], UserId = i, impUser = imp_user });
                            count++;
                            if (count > idCollection.AsEnumerable().Count() - 1)
                            {
                                count = 0;
                            }
                        }
                    }
                }
            }
            IsApplied = true;
        }

        GroupCollection _groupCollection = new GroupCollection();
        [JsonIgnore]
        public GroupCollection GroupCollection
        {
            get { return _groupCollection; }
            set
            {
                _groupCollection = value;
                OnPropertyChanged(() => GroupCollection);
            }
        }

        /// <summary>
        /// Clears every selection first and then selects the listed ids. An empty entry, such as
        /// the one from an empty string, is skipped, so all columns end unselected. A non-numeric
        /// id throws inside the lookup and is logged, and the remaining ids are still applied.
        /// </summary>
        private void LoadSelectedGroups(string[] groups)
        {
            if (groups != null)
            {
                GroupCollection.ToList().ForEach(x => x.IsSelected = false);
                foreach (var id in groups)
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        try
                        {
                            var group = GroupCollection.Where(g => g.Id == int.Parse(id)).FirstOrDefault();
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
        /// Reads fields by position in the order ToString writes them; index 11 is written empty
        /// and not read. Entries 0 to 10 are required, so a shorter string throws on a missing
        /// index, and the exception is logged with the fields read so far already set. Entries 12
        /// to 17 are read only when present, so shorter strings keep the current values for them.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!string.IsNullOrEmpty(settings))
                {
                    var Values = settings.Split('|');

                    // Set before the runs are reloaded: the setter may rebuild RunCollection with
                    // default counts, and the Clear and reload below then replace it with the
                    // saved counts.
                    TotalRuns = Convert.ToInt32(Values[0]);
                    MinPagesPerVisit = Convert.ToInt32(Values[2]);
                    MaxThinkTime = Convert.ToInt32(Values[3]);
                    TimeOut = Convert.ToInt32(Values[4]);
                    // SLA is read as the number ToString writes, e.g. "40" or "40.5".
                    SLA = Convert.ToDouble(Values[5]);
                    RunCollection.Clear();
                    LoadUserCollection(Values[1].Split(':'));
                    LoadSelectedGroups(Values[6].Split(':'));
                    // A name that matches no purge entry leaves SelectedPurgeModel null, and
                    // SetPurgeVisibility then keeps the previous Visibility.
                    SelectedPurgeModel = PurgeSettings.Where(p => p.Name == Values[7].ToString()).FirstOrDefault();
                    // Connections are matched on Mapping regardless of case; with no match,
                    // UserCollection keeps its current list and the admin user is looked up there.
                    var connection = TreeModelData.Instance.BIConnections.Children.Where(w => w.Mapping.Equals(Values[8].ToString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (connection != null)
                    {
                        UserCollection = TreeModelData.Instance.BIConnections.Children.Where(w => w.Mapping.Equals(Values[8].ToString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().Children;
                    }
                    // Looked up by Name, matching ToString's AdminUser.Name; no match stores null,
                    // and the next read of AdminUser falls back to the first user.
                    AdminUser = UserCollection.Where(u => u.Name == Values[9].ToString()).FirstOrDefault();
                    if (Values.Length > 10 && !string.IsNullOrEmpty(Values[10]))
                    {
                        // "UsersOnly" and "UsersNPassword" are what ToString writes; "None" or any
                        // other text sets None.
                        switch (Values[10])
                        {
                            case "UsersOnly":
                                UsersOnly = true;
                                break;

                            case "UsersNPassword":
                                UsersWithPassword = true;
                                break;

                            default:
                                None = true;
                                break;
                        }

                    }
                    if (Values.Length > 12)
                    {
                        RampUpTime = Convert.ToInt32(Values[12]);
                    }
                    if (Values.Length > 13)
                    {
                        NotifyEmail = Convert.ToBoolean(Values[13]);
                    }
                    if (Values.Length > 14)
                    {
                        IsImpersonate = Convert.ToBoolean(Values[14]);
                    }
                    if (Values.Length > 15)
                    {
                        IsActAs = Convert.ToBoolean(Values[15]);
                    }
                    try
                    {
                        // A type name with no match stores null, and the MicroExportPDF_Type
                        // getter then falls back to the first entry.
                        if (Values.Length > 16)
                            MicroExportPDF_Type = MicroExportPDFType_Collection.Where(t => t.Type == Values[16]).FirstOrDefault();
                    }
                    catch
                    {
                        MicroExportPDF_Type = MicroExportPDFType_Collection.FirstOrDefault();
                    }

                    #region Clear Addtional Cookies

                    try
                    {
                        // Text other than "True" or "False" makes Convert.ToBoolean throw, which
                        // is ignored, so the current cookie setting stays.
                        if (Values.Length > 17)
                            Clear_AddtionalCookies = Convert.ToBoolean(Values[17]);
                    }
                    catch { }

                    #endregion

                    // Called again at the end so that Visibility matches the loaded purge choice
                    // even when setting it raised no change.
                    SetPurgeVisibility(SelectedPurgeModel);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Each field ends with '|', so the string ends with one and splitting it gives 19 entries,
        /// the last empty. Example with defaults:
        /// "1|5|1|30|&lt;timeout&gt;|40|1:2:3:4:5:6:7:8:9:10:11|Do not purge
        /// cache.|&lt;mapping&gt;|&lt;name&gt;|None||20|True|True|False|Grid|False|". Booleans are
        /// written as "True" or "False", which Convert.ToBoolean reads back.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");
            sb.Append(TotalRuns + "|");
            // Only the user counts are written; LoadUserCollection rebuilds run ids, names and
            // indexes from their positions.
            sb.Append(String.Join(":", RunCollection.Select(m => m.UserCount).ToArray()) + "|");
            sb.Append(MinPagesPerVisit + "|");
            sb.Append(MaxThinkTime + "|");
            sb.Append(TimeOut + "|");
            sb.Append(SLA + "|");
            // Only selected group ids, colon-separated; with none selected the field is empty, and
            // loading it deselects all.
            sb.Append(String.Join(":", GroupCollection.Where(s => s.IsSelected).Select(g => g.Id)) + "|");
            sb.Append(SelectedPurgeModel.Name + "|");
            sb.Append(AdminUser.Mapping + "|");
            sb.Append(AdminUser.Name + "|");

            string temp = string.Empty;
            if (UsersOnly)
            {
                temp = "UsersOnly";
            }
            else if (UsersWithPassword)
            {
                temp = "UsersNPassword";
            }
            else
            {
                temp = "None";
            }
            sb.Append(temp + "|");
            string accounts = string.Empty;
            // The accounts field is always written empty, and LoadSettings skips index 11.
            sb.Append(accounts + "|");
            sb.Append(RampUpTime + "|");
            sb.Append($"{NotifyEmail}|");
            sb.Append($"{IsImpersonate}|");
            sb.Append($"{IsActAs}|");
            sb.Append(MicroExportPDF_Type.Type + "|");
            sb.Append($"{Clear_AddtionalCookies}|");
            return sb.ToString();
        }
        #region XtraTree(Internal methods)

        /// <summary>
        /// Returns an empty string when None is set or there are no accounts; otherwise each
        /// account is equally likely.
        /// </summary>
        internal string GetRandomUser()
        {
            string users = string.Empty;
            if (!None)
            {
                if (!(BIUserAccountCollection == null || BIUserAccountCollection.Count == 0))
                {
                    users = BIUserAccountCollection[random.Next(BIUserAccountCollection.Count)];
                }
            }
            return users;
        }

        #endregion
    }
}
