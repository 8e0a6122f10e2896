/*
 * Represents one simulated user in a stress run, carrying its ids, ramp-up time, run index, BI
 * model and a link to the run's shared RequiredData. Setters raise change notifications on every
 * assignment, and Clone copies a user by serializing it and reading it back.
 */
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.Stress
{
    public class User : SelvivikViewModelBase
    {
        private int _userId;
        private RequiredData _Required_Data;
        private double _userRampupTime;
        private eRun _runIndex;
        private int _runId;
        private string _impUser;
        private int _tcId;
        private int _bimodel_Id;
        private BIModel _bimodel;
        public int UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                OnPropertyChanged(() => UserId);
            }
        }
        /// <summary>
        /// XmlIgnore keeps this link out of XML serialization by XmlSerializer, so Clone does not
        /// follow the chain from User to RequiredData to CurrentUser. An instance created lazily
        /// here is not linked back to this User, because its CurrentUser getter builds a separate
        /// one.
        /// </summary>
        [XmlIgnore]
        public RequiredData Required_Data
        {
            get
            {
                if (_Required_Data == null)
                {
                    _Required_Data = new RequiredData();
                }
                return _Required_Data;
            }
            set
            {
                _Required_Data = value;
                OnPropertyChanged(() => Required_Data);
            }
        }
        public double UserRampupTime
        {
            get { return _userRampupTime; }
            set
            {
                _userRampupTime = value;
                OnPropertyChanged(() => UserRampupTime);
            }
        }
        public eRun RunIndex
        {
            get { return _runIndex; }
            set
            {
                _runIndex = value;
                OnPropertyChanged(() => RunIndex);
            }
        }

        public int RunId
        {
            get { return _runId; }
            set
            {
                _runId = value;
                OnPropertyChanged(() => RunId);
            }
        }
        public string impUser
        {
            get
            {
                if (string.IsNullOrEmpty(_impUser))
                {
                    _impUser = string.Empty;
                }
                return _impUser;
            }
            set
            {
                _impUser = value;
                OnPropertyChanged(() => impUser);
            }
        }

        public int TcId
        {
            get { return _tcId; }
            set
            {
                _tcId = value;
                OnPropertyChanged(() => TcId);
            }
        }

        public int Bimodel_Id
        {
            get { return _bimodel_Id; }
            set
            {
                _bimodel_Id = value;
                OnPropertyChanged(() => Bimodel_Id);
            }
        }
        public BIModel bimodel
        {
            get { return _bimodel; }
            set
            {
                _bimodel = value;
                OnPropertyChanged(() => bimodel);
            }
        }

        /// <summary>
        /// Copies through a round trip of serializing and then deserializing, rather than member by
        /// member. Only the members the serializer writes reach the copy, and the copy holds new
        /// objects for those members instead of sharing the original's references.
        /// </summary>
        public User Clone()
        {
            var s = XmlHelper.Serialize(this);
            return XmlHelper.Deserialize<User>(s);
        }

        /// <summary>
        /// Joins the test case, run and user ids with " - ". For example, TcId 5, RunId 2 and
        /// UserId 7 give "5 - 2 - 7".
        /// </summary>
        public override string ToString()
        {
            return TcId + " - " + RunId + " - " + UserId;
        }

    }
}
