/*
 * Represents one simulated user in a run: ids, ramp-up time, run index, test case, BI model and
 * browser key, plus a lazily created RequiredData that holds its working context. Every setter
 * raises change notification. Clone makes an independent copy by writing the object to an XML
 * string with XmlHelper and reading it back, so only the members that serializer writes reach the
 * copy.
 */
using Selvivik.Entities;
using System.Xml.Serialization;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.Stress;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public class User : SelvivikViewModelBase
    {
        private int _userId;
        public int UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                OnPropertyChanged(() => UserId);
            }
        }

        private RequiredData _Required_Data;
        /// <summary>
        /// XmlSerializer skips members marked [XmlIgnore]; through it, this back-reference to
        /// RequiredData, whose CurrentUser points at a User, stays out of the XML that Clone
        /// round-trips, and a clone builds a new empty one on first read.
        /// </summary>
        [XmlIgnore]
        public RequiredData Required_Data
        {
            get {
                if (_Required_Data == null)
                {
                    _Required_Data =new RequiredData ();
                }
                return _Required_Data; 
            }
            set { _Required_Data = value;
            OnPropertyChanged(() => Required_Data);
            }
        }


      

        private double _userRampupTime;
        public double UserRampupTime
        {
            get { return _userRampupTime; }
            set
            {
                _userRampupTime = value;
                OnPropertyChanged(() => UserRampupTime);
            }
        }

        private eRun _runIndex;
        public eRun RunIndex
        {
            get { return _runIndex; }
            set
            {
                _runIndex = value;
                OnPropertyChanged(() => RunIndex);
            }
        }

        private int _runId;
        public int RunId
        {
            get { return _runId; }
            set
            {
                _runId = value;
                OnPropertyChanged(() => RunId);
            }
        }

        private string _impUser;
        public string impUser
        {
            get
            {
                if (string.IsNullOrEmpty(_impUser))
                    _impUser = string.Empty;
                return _impUser;
            }
            set
            {
                _impUser = value;
                OnPropertyChanged(() => impUser);
            }
        }

        private string _tcId;
        public string TcId
        {
            get { return _tcId; }
            set
            {
                _tcId = value;
                OnPropertyChanged(() => TcId);
            }
        }

        private int _bimodel_Id;
        public int Bimodel_Id
        {
            get { return _bimodel_Id; }
            set
            {
                _bimodel_Id = value;
                OnPropertyChanged(() => Bimodel_Id);
            }
        }
        private BIModel _bimodel;
        public BIModel bimodel
        {
            get { return _bimodel; }
            set {
        _bimodel = value;
        OnPropertyChanged(() => bimodel);
    }
        }

        /// <summary>
        /// Round-trips through XML rather than copying fields, so changing the clone's properties
        /// leaves this instance alone; each call costs a full serialize and parse.
        /// </summary>
        public User Clone()
        {
            string _str = XmlHelper.Serialize(this);
            User _user = XmlHelper.Deserialize<User>(_str);
            return _user;
        }

        private string _browser_key;
        public string Browser_Key
        {
            get { return _browser_key; }
            set { _browser_key = value; 
            OnPropertyChanged(() => Browser_Key);
            }
        }

        public override string ToString()
        {
            // TcId "T1", RunId 4 and UserId 7 give "T1 - 4 - 7"; a null TcId concatenates as
            // empty, giving " - 4 - 7".
            return TcId + " - " + RunId + " - " + UserId;
        }

        
    }
}
