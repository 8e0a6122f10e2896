/*
 * Describes one recorded data-compare run as a bindable view model, with its result counts,
 * status, ALM fields and run user, plus a collection type that holds such records. Each setter
 * stores its value and then calls OnPropertyChanged with a lambda naming the property. String
 * getters turn null into string.Empty and keep it, so callers and bound views can read them
 * without null checks. The collection's list overload of Add replaces the current contents instead
 * of appending to them.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.DataCompare
{
    public class DataCompareHistoryModel : SelvivikViewModelBase
    {
        private int _id;
        public int Id { get { return _id; } set { _id = value; OnPropertyChanged(() => Id); } }

        private int _tP_Id;
        public int TP_Id { get { return _tP_Id; } set { _tP_Id = value; OnPropertyChanged(() => TP_Id); } }

        private string _tP_Name;
        public string TP_Name { get { if (string.IsNullOrEmpty(_tP_Name)) { _tP_Name = string.Empty; } return _tP_Name; } set { _tP_Name = value; OnPropertyChanged(() => TP_Name); } }

        private DateTime _time;
        public DateTime Time { get { return _time; } set { _time = value; OnPropertyChanged(() => Time); } }

        private int _runType;
        public int RunType { get { return _runType; } set { _runType = value; OnPropertyChanged(() => RunType); } }

        private int _total;
        /// <summary>
        /// Total, Success, Failed, Warning, Error and TimedOut are set independently; nothing here
        /// checks that the parts add up to Total.
        /// </summary>
        public int Total { get { return _total; } set { _total = value; OnPropertyChanged(() => Total); } }

        private int _success;
        public int Success { get { return _success; } set { _success = value; OnPropertyChanged(() => Success); } }

        private int _failed;
        public int Failed { get { return _failed; } set { _failed = value; OnPropertyChanged(() => Failed); } }

        private int _warning;
        public int Warning { get { return _warning; } set { _warning = value; OnPropertyChanged(() => Warning); } }

        private int _error;
        public int Error { get { return _error; } set { _error = value; OnPropertyChanged(() => Error); } }

        private int _timedOut;
        public int TimedOut { get { return _timedOut; } set { _timedOut = value; OnPropertyChanged(() => TimedOut); } }

        private EStatus _status;
        public EStatus Status { get { return _status; } set { _status = value; OnPropertyChanged(() => Status); } }

        private string _ALM_Status;
        public string ALM_Status { get { if (string.IsNullOrEmpty(_ALM_Status)) { _ALM_Status = string.Empty; } return _ALM_Status; } set { _ALM_Status = value; OnPropertyChanged(() => ALM_Status); } }

        private string _ALM_Message;
        public string ALM_Message { get { if (string.IsNullOrEmpty(_ALM_Message)) { _ALM_Message = string.Empty; } return _ALM_Message; } set { _ALM_Message = value; OnPropertyChanged(() => ALM_Message); } }

        private string _ALM_Run_Id;
        public string ALM_Run_Id { get { if (string.IsNullOrEmpty(_ALM_Run_Id)) { _ALM_Run_Id = string.Empty; } return _ALM_Run_Id; } set { _ALM_Run_Id = value; OnPropertyChanged(() => ALM_Run_Id); } }

        /// <summary>
        /// Starts as an empty instance so Collection is not null on a new record. Assigning null
        /// through the setter would make it null, and changes made inside the existing collection
        /// do not raise a Collection notification here.
        /// </summary>
        private DataCompareRunModelCollection _collection = new DataCompareRunModelCollection();
        public DataCompareRunModelCollection Collection { get { return _collection; } set { _collection = value; OnPropertyChanged(() => Collection); } }

        private string _runUser;
        public string RunUser { get { if (string.IsNullOrEmpty(_runUser)) { _runUser = string.Empty; } return _runUser; } set { _runUser = value; OnPropertyChanged(() => RunUser); } }
    }

    public class DataCompareHistoryModelCollection : ObservableCollection<DataCompareHistoryModel>
    {
        public DataCompareHistoryModelCollection() { }

        /// <summary>
        /// Clear on a newly built instance has nothing to remove. The items are then copied in
        /// enumeration order without sorting, unlike ChartModelCollection.
        /// </summary>
        public DataCompareHistoryModelCollection(IEnumerable<DataCompareHistoryModel> collection)
        {
            Clear();
            foreach (DataCompareHistoryModel model in collection)
            {
                Add(model);
            }
        }

        /// <summary>
        /// Despite its name, this overload clears the current items first, so afterwards the
        /// collection holds exactly the argument's items. Each Add(model) call inside resolves to
        /// the inherited single-item Add and raises its own collection-changed event after the
        /// reset raised by Clear.
        /// </summary>
        public void Add(DataCompareHistoryModelCollection collection)
        {
            Clear();
            foreach (DataCompareHistoryModel model in collection)
            {
                Add(model);
            }
        }
    }
}
