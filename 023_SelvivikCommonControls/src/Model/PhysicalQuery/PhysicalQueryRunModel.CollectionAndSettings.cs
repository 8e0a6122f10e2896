/*
 * Holds an observable list of run models, a tree-shaped menu item, and a view model for the
 * settings of physical query runs. Two of the settings, the parallel run count and the timeout,
 * read a default from shared configuration while their stored value is below 1. ToString and
 * LoadSettings turn the four settings into and out of a pipe-separated string in a fixed order.
 * Every settings setter raises a change notification so bound views update.
 */
using Selvivik.Entities;

using System.Windows;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using Selvivik.Common;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public class PhysicalQueryRunModelCollection : ObservableCollection<PhysicalQueryRunModel>
    {
        public PhysicalQueryRunModelCollection()
        {
        }

        public PhysicalQueryRunModelCollection(PhysicalQueryRunModel model)
        {
            this.Add(model);
        }

        public PhysicalQueryRunModelCollection(IEnumerable<PhysicalQueryRunModel> collection)
        {
            foreach (var item in collection)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Appends each item of the other collection one at a time, so observers get one change
        /// notification per item.
        /// </summary>
        public void Add(PhysicalQueryRunModelCollection collection)
        {
            foreach (var item in collection)
            {
                this.Add(item);
            }
        }
    }

    /// <summary>
    /// Children starts as an empty collection, so a new item can take child items at once.
    /// </summary>
    public class PQMenuItem
    {
        public string Header { get; set; }
        public string PreviewHeader { get; set; }
        public ObservableCollection<PQMenuItem> Children { get; set; }

        public PQMenuItem()
        {
            Children = new ObservableCollection<PQMenuItem>();
        }
    }

    public class PhysicalQuerySettings : SelvivikViewModelBase
    {
        private int _parallelReports = 0;
        public int ParallelReports
        {
            get
            {
                // Any value below 1, including the starting 0, makes the getter read the
                // configuration again on each get. If the read throws, the value becomes 1. If the
                // text doesn't parse, TryParse leaves 0.
                if (_parallelReports < 1)
                {
                    try
                    {
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _parallelReports);
                    }
                    catch
                    {
                        _parallelReports = 1;
                    }
                }
                return _parallelReports;
            }
            set
            {
                _parallelReports = value;
                OnPropertyChanged(() => ParallelReports);
            }
        }

        private int _timeOut;

        private bool _NotifyEmail = true;
        private bool _useDashboard = true;

        public int TimeOut
        {
            get
            {
                // Same lazy lookup as ParallelReports, but the value becomes 360 if reading the
                // configuration throws.
                if (_timeOut < 1)
                {
                    try
                    {
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch
                    {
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

        public bool UseDashboard
        {
            get { return _useDashboard; }
            set
            {
                _useDashboard = value;
                OnPropertyChanged(() => UseDashboard);
            }
        }

        public override string ToString()
        {

            // The order must match the indexes that LoadSettings reads, for example
            // "4|360|True|True".
            return ParallelReports + "|" + TimeOut + "|" + NotifyEmail + "|" + UseDashboard.ToString();
        }

        public void LoadSettings(string settings)
        {
            try
            {
                // Null or empty input keeps the current values.
                if (!string.IsNullOrEmpty(settings))
                {
                    // Fields are read by position. Too few parts or a bad number throws and is
                    // logged, and values already assigned before the failure stay set. For
                    // example, "2|600|False|True" sets 2, 600, false and true.
                    string[] settingsArr = settings.Split('|');
                    ParallelReports = Convert.ToInt32(settingsArr[0]);
                    TimeOut = Convert.ToInt32(settingsArr[1]);
                    NotifyEmail = Convert.ToBoolean(settingsArr[2]);
                    UseDashboard = Convert.ToBoolean(settingsArr[3]);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
    }
}
