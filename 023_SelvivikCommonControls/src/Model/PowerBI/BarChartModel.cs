/*
 * Holds one bar of a run-comparison chart: a run's identity, the summed Value and BytePerSec
 * totals, a response count, and the Count of samples those totals cover. RunAvgTime and
 * TotalBytesPerSec are computed on each read by dividing a total by Count, so Count has to be set
 * along with the totals.
 */
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Stress;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public class BarChartModel : SelvivikViewModelBase
    {
        private eRun _run;
        public eRun Run
        {
            get { return _run; }
            set { _run = value; }
        }

        private int _runId;
        public int RunId
        {
            get { return _runId; }
            set { _runId = value; }
        }

        private string _runNumber;
        public string RunNumber
        {
            get
            {
                // A null or empty number is stored back as empty, so readers never get null; this
                // write raises no notification.
                if (string.IsNullOrEmpty(_runNumber))
                    _runNumber = string.Empty;
                return _runNumber;
            }
            set
            {
                _runNumber = value;
                OnPropertyChanged(() => RunNumber);
            }
        }

        public double RunAvgTime
        {
            get
            {
                // Double division: Value 12.0 with Count 4 gives 3.0, and a Count of 0 gives
                // infinity, or NaN when Value is also 0. A change to Value notifies only Value's
                // own name, not this property.
                return Value / Count;
            }
        }

        private double _value;
        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged(() => Value);
            }
        }

        public double TotalBytesPerSec{
            get
            {
                return BytePerSec / Count;
            }
        }

        private double _bytePerSec;
        public double BytePerSec
        {
            get { return _bytePerSec; }
            set
            {
                _bytePerSec = value;
                OnPropertyChanged(() => BytePerSec);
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

        private int _count;
        public int Count
        {
            get { return _count; }
            set
            {
                // Changing Count raises no notification, either for itself or for the averages
                // derived from it.
                _count = value;
            }
        }
    }

}
