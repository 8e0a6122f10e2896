/*
 * Holds summary data for one stress test plan run: times, user count, average run time and per-run
 * response counts. The response counts sit in an observable collection that bulk-adds items from
 * other collections or ordered sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvivik.CommonControls.Model.Stress
{
    public class StressRunDetails : Entities.SelvivikViewModelBase
    {
        #region Variaible Declarations

        /// <summary>
        /// The backing field is public, so reading it directly can give null, while the
        /// Response_Counts property never returns null.
        /// </summary>
        public RunResponseCountCollection _Response_Counts;
        #endregion  Variaible Declarations
        #region Properties
        public int TestPlanId { get; set; }
        public int TestPlanRunId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int UserCount { get; set; }
        public double AvgRunTime { get; set; }
        public int RunId { get; set; }
        public RunResponseCountCollection Response_Counts
        {
            get
            {
                // Created on first read, so callers can add counts without checking for null.
                if (this._Response_Counts == null)
                {
                    this._Response_Counts = new RunResponseCountCollection();
                }
                return this._Response_Counts;
            }
            set
            {
                this._Response_Counts = value;
            }
        }
        #endregion Properties
    }
    /// <summary>
    /// Response counts for a single run id, kept as two separate values: ResponseCount and
    /// ResponseCount_Pre.
    /// </summary>
    public class RunResponseCount
    {
        public int Run_Id { get; set; }
        public int ResponseCount { get; set; }
        public int ResponseCount_Pre { get; set; }
    }

    public class RunResponseCountCollection : System.Collections.ObjectModel.ObservableCollection<RunResponseCount>
    {
        public RunResponseCountCollection()
        {

        }
        /// <summary>
        /// Flattens the given collections in list order, then in each collection's own order, into
        /// this one.
        /// </summary>
        public RunResponseCountCollection(List<RunResponseCountCollection> list)
        {
            this.Clear();
            foreach (RunResponseCountCollection collection in list)
            {
                foreach (RunResponseCount item in collection)
                {
                    this.Add(item);
                }
            }
        }
        public RunResponseCountCollection(IOrderedEnumerable<RunResponseCount> iOrderedEnumerable)
        {
            this.Clear();
            foreach (var item in iOrderedEnumerable)
            {
                this.Add(item);
            }
        }
        /// <summary>
        /// Appends each count of the other collection, raising one change notification per item.
        /// </summary>
        public void Add(RunResponseCountCollection runInformationCollection)
        {
            foreach (RunResponseCount item in runInformationCollection)
            {
                Add(item);
            }
        }
    }
}
