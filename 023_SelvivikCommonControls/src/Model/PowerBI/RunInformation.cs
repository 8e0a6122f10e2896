/*
 * Holds plain records describing PBI test runs: key/value run information tagged with a group and
 * run index, per-run response counts, run details with a lazily created count list, and selectable
 * groups. The collection types are observable lists that can be built by flattening a list of
 * collections in list order, copied from an ordered sequence keeping that order, or extended by
 * appending another collection. Only PBIRunDetails derives from the view model base, and none of
 * its properties raise change notifications themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.CommonControls.Model.Stress;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// RunResult of a PBI TestPlanResult
    /// </summary>
    public class RunInformation
    {
        #region Properties
        public string Key { get; set; }
        public string Value { get; set; }
        public string GroupName { get; set; }
        public int GroupId { get; set; }
        public eGroup GroupType { get; set; }

        public eRun RunIndex { get; set; }
        public object Tag { get; set; }
        #endregion
        /// <summary>
        /// Joins Key, Value and GroupName with " - "; for example Key "Users", Value "10",
        /// GroupName "Load" gives "Users - 10 - Load", and a null part becomes empty text.
        /// </summary>
        public override string ToString()
        {
            return Key + " - " + Value + " - " + GroupName;
        }
    }

    /// <summary>
    /// RunResult of a PBI TestPlanResult
    /// </summary>
    public class RunInformationCollection : ObservableCollection<RunInformation>
    {
        public RunInformationCollection()
        {

        }

        /// <summary>
        /// Flattens the inner collections in list order: for collections [a, b] and [c] the result
        /// is a, b, c.
        /// </summary>
        public RunInformationCollection(List<RunInformationCollection> list)
        {
            Clear();
            foreach (RunInformationCollection runInformationCollection in list)
            {
                foreach (RunInformation runInformation in runInformationCollection)
                {
                    base.Add(runInformation);
                }
            }
        }

        /// <summary>
        /// Copies items in the sequence's own order, without re-sorting, unlike the chart model
        /// collection.
        /// </summary>
        public RunInformationCollection(IOrderedEnumerable<RunInformation> iOrderedEnumerable)
        {
            Clear();
            foreach (RunInformation runInformation in iOrderedEnumerable)
            {
                base.Add(runInformation);
            }
        }
        /// <summary>
        /// Appends another collection's items after the existing ones, each raising its own change
        /// notification.
        /// </summary>
        public void Add(RunInformationCollection runInformationCollection)
        {
            foreach (var item in runInformationCollection)
            {
                base.Add(item);
            }
        }
    }

    /// <summary>
    /// RunResult of a PBI TestPlanResult
    /// </summary>
    public class PBIRunDetails : Selvivik.Entities.SelvivikViewModelBase
    {
        #region Properties
        public int TestPlanId { get; set; }
        public int TestPlanRunId { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        public int UserCount { get; set; }
        public double AvgRunTime { get; set; }
        public int RunId { get; set; }
        /// <summary>
        /// Backing field for Response_Counts; because it is public, code reading it directly
        /// bypasses the lazy creation and may see null.
        /// </summary>
        public RunResponseCountCollection _Response_Counts;

        public RunResponseCountCollection Response_Counts
        {
            get
            {
                // Created on first read, so the getter never returns null; assigning null makes
                // the next read create a fresh empty collection.
                if (_Response_Counts == null)
                {
                    _Response_Counts = new RunResponseCountCollection();
                }

                return _Response_Counts;
            }
            set
            {
                _Response_Counts = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// RunResult of a PBI TestPlanResult
    /// </summary>
    public class RunResponseCount
    {
        public int Run_Id { get; set; }
        public int ResponseCount { get; set; }
        public int ResponseCount_Pre { get; set; }
    }

    /// <summary>
    /// RunResult of a PBI TestPlanResult
    /// </summary>
    public class RunResponseCountCollection : ObservableCollection<RunResponseCount>
    {
        public RunResponseCountCollection()
        {

        }

        /// <summary>
        /// Same flattening as RunInformationCollection: items of each inner collection are added in
        /// list order.
        /// </summary>
        public RunResponseCountCollection(List<RunResponseCountCollection> list)
        {
            Clear();
            foreach (RunResponseCountCollection runInformationCollection in list)
            {
                foreach (RunResponseCount runInformation in runInformationCollection)
                {
                    base.Add(runInformation);
                }
            }
        }

        /// <summary>
        /// Keeps the given order and enumerates the sequence once.
        /// </summary>
        public RunResponseCountCollection(IOrderedEnumerable<RunResponseCount> iOrderedEnumerable)
        {
            Clear();
            foreach (RunResponseCount runInformation in iOrderedEnumerable)
            {
                base.Add(runInformation);
            }
        }
        public void Add(RunResponseCountCollection runInformationCollection)
        {
            foreach (var item in runInformationCollection)
            {
                base.Add(item);
            }
        }
    }

    /// <summary>
    /// A PBI group
    /// </summary>
    public class Group
    {
        /// <summary>
        /// The ID of this PBI Group
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Whether this PBI group is selected or not
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Name of the this PBI Group
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type of this PBI group
        /// </summary>
        public eGroup GroupType { get; set; }
        /// <summary>
        /// Whether this PBI group is enabled or not
        /// </summary>

        public bool IsEnabled { get; set; }
    }
}
