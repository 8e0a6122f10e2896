/*
 * Holds the shared inputs for a stress run: stress models, the current user, run and user numbers,
 * a total user count and cookie data. The list is recreated if it was set to null, and the user
 * and cookie data are created on their first read, so these three getters never return null. Every
 * setter raises a change notification through the base view model, even when the value is
 * unchanged.
 */
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using System.Collections.Generic;
namespace Selvivik.CommonControls.Model.Stress
{
    public class RequiredData : SelvivikViewModelBase
    {
        /// <summary>
        /// Starts filled, so a fresh instance has an empty list. The getter below covers only the
        /// case where the setter was given null.
        /// </summary>
        private List<StressModel> _StressModels = new List<StressModel>();
        public List<StressModel> StressModels
        {
            get
            {
                if (_StressModels == null)
                {
                    _StressModels = new List<StressModel>();
                }
                return _StressModels;
            }
            set
            {
                _StressModels = value;
                OnPropertyChanged(() => StressModels);
            }
        }
        /// <summary>
        /// Created lazily rather than at construction. Because User.Required_Data is also lazy,
        /// building either object does not build the other, which avoids endless mutual
        /// construction.
        /// </summary>
        private User _CurrentUser;
        public User CurrentUser
        {
            get
            {
                if (_CurrentUser == null)
                {
                    _CurrentUser = new User();
                }
                return _CurrentUser;
            }
            set
            {
                _CurrentUser = value;
                OnPropertyChanged(() => CurrentUser);
            }
        }

        private int _RunId;
        public int RunId
        {
            get { return _RunId; }
            set
            {
                _RunId = value;
                OnPropertyChanged(() => RunId);
            }
        }
        private string _impUser;
        public string impUser
        {
            get
            {
                // Null and empty both come back as an empty string, so callers can concatenate or
                // compare without a null check.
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
        private int _UserNumber;
        public int UserNumber
        {
            get { return _UserNumber; }
            set
            {
                _UserNumber = value;
                OnPropertyChanged(() => UserNumber);
            }
        }
        private int _total_UsersCount;
        public int Total_UsersCount
        {
            get { return _total_UsersCount; }
            set
            {
                _total_UsersCount = value;
                OnPropertyChanged(() => Total_UsersCount);
            }
        }
        private CookieContainerData _Cookie_Data;
        public CookieContainerData Cookie_Data
        {
            get
            {
                if (_Cookie_Data == null)
                {
                    _Cookie_Data = new CookieContainerData();
                }
                return _Cookie_Data;
            }
            set
            {
                _Cookie_Data = value;
                OnPropertyChanged(() => Cookie_Data);
            }
        }
    }
}
