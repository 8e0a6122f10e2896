/*
 * Holds the state a Power BI validation view binds to: a test case, a connection model, the RLS
 * model and the user chosen for that test case. The constructor stores its inputs, then finds the
 * test case's user by name in the RLS model's users list. Setting the connection also decides
 * whether the RLS controls are shown.
 */
using System;
using System.Linq;
using System.Windows;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;

namespace Selvivik.CommonControls.ViewModel
{
    public class PBIValidationViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        private bool _IsStressRun;

        public bool IsStressRun
        {
            get { return _IsStressRun; }
            // This setter raises no change notification, so a bound view is not told when the
            // value changes after construction.
            set { _IsStressRun = value; }
        }

        /// <summary>
        /// rLS_PowerBI_Model must be assigned before the user lookup reads its UsersList. Any
        /// exception, such as one from a null UsersRoleList, is only logged, so the object is still
        /// created.
        /// </summary>
        public PBIValidationViewModel(PBITestCaseBase testCase, BIModel BIConn1,RLS_PowerBI_Model rLS_PowerBI_Model,bool IsStressRun)
        {
            try
            {
                this.TestCase = testCase;
                this.BIConn = BIConn1;
                this.IsStressRun = IsStressRun;
                this.rLS_PowerBI_Model = rLS_PowerBI_Model;
                if (!string.IsNullOrEmpty(testCase.UsersRoleList.UserName))
                {
                    var usersList = this.rLS_PowerBI_Model.UsersList;
                    // The match is case-insensitive under invariant culture and takes the first
                    // hit. With no match, SelectedUser becomes null and replaces the default empty
                    // UserandRoles.
                    SelectedUser = usersList.Where(p => p.UserName.Equals(testCase.UsersRoleList.UserName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        private PBITestCaseBase _TestCase;

        public PBITestCaseBase TestCase
        {
            get { return _TestCase; }
            set { _TestCase = value; }
        }

        private BIModel _biConn;

        public BIModel BIConn
        {
            get { return _biConn; }
            set
            {
                _biConn = value;
                if (value != null)
                {
                    // Only Desktop_Server shows the RLS controls and any other app type collapses
                    // them. A null connection leaves the visibility unchanged.
                    if (_biConn.App_Type.Equals(PowerBiAppType.Desktop_Server))
                    {
                        RLSVisibility = Visibility.Visible;
                    }
                    else
                    {
                        RLSVisibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private Visibility _RLSVisibility = Visibility.Collapsed;
        public Visibility RLSVisibility
        {
            get { return _RLSVisibility; }
            set { _RLSVisibility = value; }
        }

        private IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set { _Is_busyModel = value; OnPropertyChanged(() => Is_BusyModel); }
        }


        /// <summary>
        /// The field starts with an instance, and the getter rebuilds it if it was set to null, so
        /// reads never return null.
        /// </summary>
        private RLS_PowerBI_Model _rLS_PowerBI_Model = new RLS_PowerBI_Model();
        public RLS_PowerBI_Model rLS_PowerBI_Model
        {
            get
            {
                if (_rLS_PowerBI_Model == null)
                {
                    _rLS_PowerBI_Model = new RLS_PowerBI_Model();
                }
                return _rLS_PowerBI_Model;
            }
            set { _rLS_PowerBI_Model = value; OnPropertyChanged(() => rLS_PowerBI_Model); }
        }

        private UserandRoles _SelectedUser = new UserandRoles();
        public UserandRoles SelectedUser
        {
            get
            {
                return _SelectedUser;
            }
            set { _SelectedUser = value; OnPropertyChanged(() => SelectedUser); }
        }
    }
}
