/*
 * Carries the context one simulated user needs during a run: the User it belongs to, a browser
 * key, the test-case models to execute, run and test-plan run ids, the user's place among all
 * users, stored cookies, and login and snapshot flags. CurrentUser, Cookie_Data and PBIModels are
 * created empty on first read when unset, so callers can use them directly. This class and User
 * point at each other lazily: reading User.Required_Data creates a RequiredData whose CurrentUser,
 * once read, creates a further User, one level per read and not recursively.
 */
using System.Collections.Generic;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Stress;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class RequiredData : SelvivikViewModelBase
    {
        private User _CurrentUser;
        private string _browser_key;
        /// <summary>
        /// Initialized here and also recreated in the getter if a caller assigns null.
        /// </summary>
        private List<PBITestCaseBaseRunModel> _PBIModels = new List<PBITestCaseBaseRunModel>();
        public List<PBITestCaseBaseRunModel> PBIModels
        {
            get
            {
                if (_PBIModels == null)
                {
                    _PBIModels = new List<PBITestCaseBaseRunModel>();
                }
                return _PBIModels;
            }
            set
            {
                _PBIModels=value;
                OnPropertyChanged(() => PBIModels);
            }
        }
        public User CurrentUser
        {
            get {
                // A User created here is not linked back, so its own Required_Data becomes a
                // fresh, separate instance when first read.
                if (_CurrentUser == null)
                {
                    _CurrentUser = new User();
                }
                return _CurrentUser; 
            }
            set {
                _CurrentUser = value;
                OnPropertyChanged(() => CurrentUser);
            }
        }

        public string Browser_Key
        {
            get { return _browser_key; }
            set
            {
                _browser_key = value;
                OnPropertyChanged(() => Browser_Key);
            }
        }


        private int _RunId;
        private int _TP_Run_Id;
        public int RunId
        {
            get { return _RunId; }
            set
            {
                _RunId = value;
                OnPropertyChanged(() => RunId);
            }
        }

        public int TP_Run_Id
        {
            get { return _TP_Run_Id; }
            set
            {
                _TP_Run_Id = value;
                OnPropertyChanged(() => TP_Run_Id);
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


        /// <summary>
        /// UserNumber and Total_UsersCount are stored as given; nothing here checks that one lies
        /// within the other.
        /// </summary>
        private int _UserNumber;
        public int UserNumber
        {
            get { return _UserNumber; }
            set {
                _UserNumber = value;
                OnPropertyChanged(() => UserNumber);
            }
        }

        private int _total_UsersCount;

        public int Total_UsersCount
        {
            get { return _total_UsersCount; }
            set { _total_UsersCount = value;
            OnPropertyChanged(() => Total_UsersCount);
            }
        }

        private CookieContainerData _Cookie_Data;

        public CookieContainerData Cookie_Data
        {
            get {
                // Lazily created so cookie lookups never see null; the creation itself raises no
                // notification.
                if (_Cookie_Data == null)
                {
                    _Cookie_Data = new CookieContainerData();
                }
                return _Cookie_Data; 
            }
            set { _Cookie_Data = value;
            OnPropertyChanged(() => Cookie_Data);
            }
        }

        private string _TcId;

        public string TcId
        {
            get { return _TcId; }
            set { _TcId = value;
            OnPropertyChanged(() => TcId);

            }
        }

        /// <summary>
        /// Defaults to true, so a login is expected unless a caller turns it off.
        /// </summary>
        private bool _Required_userlogin = true;

        public bool Required_userlogin
        {
            get { return _Required_userlogin; }
            set { _Required_userlogin = value;
            OnPropertyChanged(() => Required_userlogin);
            }
        }

        private bool _take_snapshot;

        public bool Take_SnapShot
        {
            get { return _take_snapshot; }
            set { _take_snapshot = value;
            OnPropertyChanged(() => Take_SnapShot);
            }
        }




        
    }
}
