/*
 * Turns a stress run's per-dashboard models into display rows. StressRunResult holds the
 * StressModel instances of one run in DashboardModelCollection. Aggregate then walks the settings'
 * groups and adds one RunInformation row per chosen group to RunCollection, with a value computed
 * by GetValue from those models. RunInformationCollection and StressRunResultCollection are
 * observable lists with bulk-add helpers, and the latter can deep-copy itself by an XML round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Permissions;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Stress
{
    /// <summary>
    /// Result of one run index of a test case. DashboardModelCollection must be filled before
    /// Aggregate is called, since every computed value is read from it.
    /// </summary>
    public class StressRunResult : SelvivikViewModelBase
    {
        #region Variable Declarations
        
        bool _isMissingItem;
        string _disposition;
        StressModel _dashboardModel;
        RunInformationCollection _runCollection = new RunInformationCollection();
        #endregion

        #region Properties
        public int TcId { get; set; }
        public int RunId { get; set; }
        public eRun RunIndex { get; set; }
        /// <summary>
        /// Unlike the other settable properties, this one raises no change notification.
        /// </summary>
        public bool IsMissingItem
        {
            get
            {
                return _isMissingItem;
            }
            set
            {
                _isMissingItem = value;
            }
        }
        public string Disposition
        {
            get
            {
                // A null or empty disposition is stored back as string.Empty, so readers never see
                // null. That first read raises no notification.
                if(string.IsNullOrEmpty(_disposition))
                {
                    _disposition = string.Empty;
                }
                return _disposition;
            }
            set
            {
                _disposition = value;
                OnPropertyChanged(() => Disposition);
            }
        }
        public StressModel DashboardModel
        {
            get
            {
                return _dashboardModel;
            }
            set
            {
                _dashboardModel = value;
                OnPropertyChanged(() => DashboardModel);
            }
        }
        List<StressModel> _dashboardModelCollection;
        public List<StressModel> DashboardModelCollection
        {
            get
            {
                // Created on first read, so GetValue can use Count without a null check.
                if(_dashboardModelCollection == null)
                {
                    _dashboardModelCollection = new List<StressModel>();
                }
                return _dashboardModelCollection;
            }
            set
            {
                _dashboardModelCollection = value;
                OnPropertyChanged(() => DashboardModelCollection);
            }
        }
        public RunInformationCollection RunCollection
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
        #endregion

        #region Methods

        /// <summary>
        /// To aggregate
        /// </summary>
        /// <param name="settings">settings</param>
        public void Aggregate(StressSettings settings)
        {
            // Appends rows without clearing RunCollection, so a second call adds a second set.
            foreach(Group group in settings.GroupCollection)
            {
                // Run and BytesPerSec groups are always included, and any other group is included
                // only if the user selected it.
                if(group.IsSelected || group.GroupType == eGroup.Run || group.GroupType == eGroup.BytesPerSec)
                {
                    // Every row from one call shares the same Key, the run index as text, so rows
                    // of different runs can be told apart after merging.
                    var RunInformation = new RunInformation()
                    {
                        GroupType = group.GroupType,
                        GroupId = group.Id,
                        GroupName = group.Name,
                        Key = RunIndex.ToString(),
                        RunIndex = RunIndex,
                    };
                    var value = GetValue(group.GroupType);
                    RunInformation.Value = value.ToString();
                    // Value holds only the text form. For web response details the collection
                    // object itself is kept in Tag so it can be shown in detail.
                    if (group.GroupType == eGroup.WebResponseDetails)
                    {
                        RunInformation.Tag = value;
                    }
                    RunCollection.Add(RunInformation);
                }
            }
        }

        /// <summary>
        /// To get value
        /// </summary>
        /// <param name="groupType">groupType</param>
        /// <returns>Object</returns>
        private object GetValue(eGroup groupType)
        {
            // Each case answers 0 or an empty string when there are no models, so an empty run
            // gives zero rows rather than errors.
            switch (groupType)
            {
                case eGroup.AvgInitialResponseTime:
                    if (DashboardModelCollection.Count > 0)
                    {
                        var count = DashboardModelCollection.Count;
                        var sum = DashboardModelCollection.Select(d => d.InitialResponseTime).Sum();
                        // Plain mean: times 1.0, 2.0 and 4.5 give 7.5 / 3 = 2.5. NaN or infinity
                        // is reported as 0, and the result is rounded to two decimals.
                        var avg = sum / count;
                        if (Double.IsNaN(avg) || Double.IsInfinity(avg))
                        {
                            avg = 0;
                        }
                        return Math.Round(avg, 2);
                    }
                    return 0;
                case eGroup.AverageRuntime:
                    if (DashboardModelCollection.Count > 0)
                    {
                        var count = DashboardModelCollection.Count;
                        var sum = DashboardModelCollection.Select(d => d.TotalTime).Sum();
                        var avg = sum / count;
                        if (Double.IsNaN(avg) || Double.IsInfinity(avg))
                        {
                            avg = 0;
                        }
                        return Math.Round(avg, 2);
                    }
                    return 0;
                case eGroup.BytesPerSec:
                    if (DashboardModelCollection.Count > 0)
                    {
                        var sum = DashboardModelCollection.Select(d => d.ByteCount).Sum();
                        var time = DashboardModelCollection.Select(d => d.TotalTime).Sum();
                        // Total bytes are turned into kilobytes and divided by the summed run
                        // time. For example, 204800 bytes over 4 seconds give 200 / 4 = 50. A zero
                        // total time yields infinity or NaN, which is reported as 0.
                        var avg = (sum / 1024d) / time;
                        if (Double.IsNaN(avg) || Double.IsInfinity(avg))
                        {
                            avg = 0;
                        }
                        return Math.Round(avg, 2);
                    }
                    return 0;
                case eGroup.TotalTimeouts:
                    if (DashboardModelCollection.Count > 0)
                    {
                        return DashboardModelCollection.Where(d => d.RunStatus == EStatus.TimedOut).ToList().Count();
                    }
                    return 0;
                case eGroup.MinimumRuntime:
                    if (DashboardModelCollection.Count > 0)
                    {
                        try
                        {
                            // Zero run times are skipped, so times 0, 1.2 and 3 give 1.2. If every
                            // time is 0, Min over an empty sequence throws and the catch takes the
                            // minimum over all times instead, which is 0.
                            return Math.Round(DashboardModelCollection.Where(s => s.TotalTime != 0.0).Select(s => s.TotalTime).Min(), 2);
                        }
                        catch
                        {
                            return Math.Round(DashboardModelCollection.Select(s => s.TotalTime).Min(), 2);
                            
                        }
                    }
                    return 0;
                case eGroup.MaximumRuntime:
                    if (DashboardModelCollection.Count > 0)
                    {
                        return Math.Round(DashboardModelCollection.Select(s => s.TotalTime).Max(), 2);
                    }
                    return 0;
                case eGroup.Message:
                    if (DashboardModelCollection.Count > 0)
                    {
                        // Counts how often each non-empty message occurs and joins the results as
                        // "text(count)" with commas. Messages A, B, A give the entries A(2) and
                        // B(1).
                        var distinctValues = DashboardModelCollection.Where(s=> !string.IsNullOrEmpty(s.Message)).Select(d => d.Message).ToList();
                        var dictionary = new Dictionary<string, int>();
                        foreach (string item in distinctValues)
                        {
                            if (dictionary.ContainsKey(item.ToString()))
                            {
                                dictionary[item.ToString()] = dictionary[item.ToString()] + 1;
                            }
                            else
                                dictionary.Add(item.ToString(), 1);
                        }
                        var value = string.Join(",", dictionary.Select(s => s.Key + '(' + s.Value + ')').ToList());

                        return value;
                    }
                    return string.Empty;
                case eGroup.WebResponseDetails:
                    var collection = new WebResponseModelCollection();
                    if (DashboardModelCollection.Count > 0)
                    {
                        // Gathers each model's web response collection into one, so the result
                        // holds the responses of every dashboard of the run.
                        collection.AddRange(DashboardModelCollection.Select(d => d.WebResponseModelCollection));
                    }
                    return collection;
                case eGroup.RunCount:
                    return DashboardModelCollection.Count;
                // Failures include both errors and timeouts, so TotalTimeouts is a subset of this
                // count.
                case eGroup.NumberOfFailures:
                    if (DashboardModelCollection.Count > 0)
                    {
                        return DashboardModelCollection.Where(d => d.RunStatus == EStatus.Error || d.RunStatus == EStatus.TimedOut).ToList().Count();
                    }
                    return 0;
                case eGroup.WebResponseCodes:
                    if (DashboardModelCollection.Count > 0)
                    {
                        var codesList = DashboardModelCollection.Select(s => s.ResponseCode).ToList();
                        var dictionary = new Dictionary<string, int>();
                        foreach (var item in codesList)
                        {
                            // Each model's ResponseCode holds pairs of code and count, and counts
                            // for the same code are added across models. Models with {200:3} and
                            // {200:1, 500:2} give 200(4) and 500(2).
                            foreach (var content in item)
                            {
                                if (dictionary.ContainsKey(content.Key.ToString()))
                                {
                                    dictionary[content.Key.ToString()] = dictionary[content.Key.ToString()] + content.Value;
                                }
                                else
                                    dictionary.Add(content.Key.ToString(), content.Value);
                            }
                        }
                        var value = string.Join(",", dictionary.Select(s => s.Key + '(' + s.Value + ')').ToList());

                        return value;
                    }
                    return string.Empty;
                // Counts dashboards whose login, rather than the run itself, timed out.
                case eGroup.LoginTimeOuts:
                    if (DashboardModelCollection.Count > 0)
                    {
                        return DashboardModelCollection.Where(d => d.Login_Status == EStatus.TimedOut).ToList().Count();
                    }
                    return 0;
                // Any group type without a case here yields null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            var count = 0;
            try
            {
                // The count is read inside the application dispatcher's Dispatch call. Any
                // exception is ignored, and the text then shows a count of 0.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        count = DashboardModelCollection.Count;
                    }));
            }
            catch
            {
            }
            return "Id: " + TcId + " - RunId: " + RunId + " - DashboardCount: " + count;
        }
        #endregion
    }
    public partial class RunInformation
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string GroupName { get; set; }
        public int GroupId { get; set; }
        public eGroup GroupType { get; set; }
        public eRun RunIndex { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// One row of aggregated output: the run key, the computed value as text, and the group it
        /// belongs to.
        /// </summary>
        public override string ToString()
        {
            return Key + " - " + Value + " - " + GroupName;
        }
    }
    /// <summary>
    /// Observable list of rows. The list constructor flattens several collections in order, so rows
    /// from many runs can be shown together.
    /// </summary>
    public class RunInformationCollection : System.Collections.ObjectModel.ObservableCollection<RunInformation>
    {
        public RunInformationCollection()
        {

        }
        public RunInformationCollection(List<RunInformationCollection> list)
        {
            this.Clear();
            foreach (RunInformationCollection collection in list)
            {
                foreach (RunInformation item in collection)
                {
                    this.Add(item);
                }
            }
        }
        public RunInformationCollection(IOrderedEnumerable<RunInformation> iOrderedEnumerable)
        {
            this.Clear();
            foreach (var item in iOrderedEnumerable)
            {
                this.Add(item);
            }
        }
        public void Add(RunInformationCollection runInformationCollection)
        {
            foreach (RunInformation item in runInformationCollection)
            {
                Add(item);
            }
        }
    }

    /// <summary>
    /// Observable list of run results, with the same one-by-one bulk add as the other collections
    /// here.
    /// </summary>
    public class StressRunResultCollection : System.Collections.ObjectModel.ObservableCollection<StressRunResult>
    {
        public StressRunResultCollection()
        {
        }

        public StressRunResultCollection(StressRunResult model)
        {
            Add(model);
        }

        public StressRunResultCollection(IEnumerable<StressRunResult> iEnumerable)
        {
            foreach (StressRunResult item in iEnumerable)
            {
                Add(item);
            }
        }

        public void Add(StressRunResultCollection collection)
        {
            foreach (StressRunResult item in collection)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Copies the collection by serializing it to XML and reading it back. The copy is
        /// independent of this one, but it keeps only what XmlHelper writes out.
        /// </summary>
        public StressRunResultCollection Clone()
        {
            string input = XmlHelper.Serialize(this);
            StressRunResultCollection output = XmlHelper.Deserialize<StressRunResultCollection>(input);
            return output;
        }
    }
}
