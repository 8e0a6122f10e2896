/*
 * Supplies three bindable integer settings. Each one is read lazily from the shared configuration
 * store whenever its backing field is below 1, and is then kept in the field until a setter
 * replaces it. Setters store the value as given and raise a change notification.
 */
using Selvivik.Common;
using System;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model
{
    public class BaseSettings : ViewModelBase
    {
        private int _parallelReports;
        private int _noOfUsers;
        private int _timeOut;
        public int ParallelReports
        {
            get
            {
                // Any value below 1 triggers a configuration read, including 0 and negatives
                // assigned through the setter. If TryParse fails it writes 0, so the next get
                // reads the configuration again instead of keeping a default.
                if (_parallelReports < 1)
                {
                    try
                    {
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _parallelReports);
                    }
                    catch
                    {
                        // Only an exception from the dictionary lookup or ToString reaches this
                        // fallback of 1.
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

        public int NoOfUsers
        {
            get
            {
                if (_noOfUsers < 1)
                {
                    try
                    {
                        // Reads the same configuration key as ParallelReports, so both start from
                        // one value.
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _noOfUsers);
                    }
                    catch
                    {
                        _noOfUsers = 1;
                    }
                }
                return _noOfUsers;
            }
            set
            {
                _noOfUsers = value;
                OnPropertyChanged(() => NoOfUsers);
            }
        }

        public int TimeOut
        {
            get
            {
                if (_timeOut < 1)
                {
                    try
                    {
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch
                    {
                        // The exception fallback is 360. Non-numeric configuration text leaves 0
                        // instead.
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
    }
}
