/*
 * Holds one point of a time-series chart: a TimeStamp with the active thread count, average run
 * time, response count and responses per second measured at it. Each setter stores its value and
 * then raises change notification through the base class's OnPropertyChanged, which is given a
 * lambda selecting the property. No value is derived or validated here; callers fill every field.
 */
using Selvivik.Entities;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public class LineChartModel : SelvivikViewModelBase
    {
        private long _timeStamp;
        public long TimeStamp
        {
            get { return _timeStamp; }
            set
            {
                _timeStamp = value;
                OnPropertyChanged(() => TimeStamp);
            }
        }

        private int _activeThreads;
        public int ActiveThreads
        {
            get { return _activeThreads; }
            set
            {
                _activeThreads = value;
                OnPropertyChanged(() => ActiveThreads);
            }
        }

        private double _avgRunTime;
        public double AvgRunTime
        {
            get { return _avgRunTime; }
            set
            {
                _avgRunTime = value;
                OnPropertyChanged(() => AvgRunTime);
            }
        }

        private int _responsecount;
        public int Response_Count
        {
            get { return _responsecount; }
            set
            {
                _responsecount = value;
                OnPropertyChanged(() => Response_Count);
            }
        }

        private int _responsecountpersec;
        public int Response_Count_PerSec
        {
            get { return _responsecountpersec; }
            set
            {
                _responsecountpersec = value;
                OnPropertyChanged(() => Response_Count_PerSec);
            }
        }
    }
}
