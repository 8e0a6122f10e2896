using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        private RunSettingsCollection _PBITCModel_Run_Settings;
        private RLS_PowerBI_Model _rLS_PowerBI_Model;
        private UserandRoles _SelectedUser;

        public CancellationTokenSource Task_Canceller
        {
            get { return _Task_Canceller; }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        /// <summary>
        /// The run settings of the selected test case, as the run settings grid edits them.
        /// </summary>
        public RunSettingsCollection PBITCModel_Run_Settings
        {
            get { return _PBITCModel_Run_Settings; }
            set
            {
                _PBITCModel_Run_Settings = value;
                OnPropertyChanged(() => PBITCModel_Run_Settings);
            }
        }

        /// <summary>
        /// The security model chosen in the settings; its users are offered for the selected case.
        /// </summary>
        public RLS_PowerBI_Model rLS_PowerBI_Model
        {
            get { return _rLS_PowerBI_Model; }
            set
            {
                _rLS_PowerBI_Model = value;
                OnPropertyChanged(() => rLS_PowerBI_Model);
            }
        }

        public UserandRoles SelectedUser
        {
            get { return _SelectedUser; }
            set
            {
                _SelectedUser = value;
                OnPropertyChanged(() => SelectedUser);
            }
        }

        /// <summary>
        /// Path of the PDF file written for the page shown in the PDF browser.
        /// </summary>
        public string Src_Path
        {
            get { return _src_path; }
            set
            {
                _src_path = value;
                OnPropertyChanged(() => Src_Path);
            }
        }

        public ObservableCollection<ValueSelectionPair<Object>> BrowserCollection
        {
            get
            {
                if (_browserCollection == null)
                {
                    _browserCollection = new ObservableCollection<ValueSelectionPair<Object>>();
                }
                return _browserCollection;
            }
            set
            {
                _browserCollection = value;
                OnPropertyChanged(() => BrowserCollection);
            }
        }

        public bool Get_Page_PDF_Enabled
        {
            get { return _Get_Page_PDF_Enabled; }
            set
            {
                _Get_Page_PDF_Enabled = value;
                OnPropertyChanged(() => Get_Page_PDF_Enabled);
            }
        }

        public ContentControl Variance_Control
        {
            set
            {
                if (_Variance_Control != value)
                {
                    _Variance_Control = value;
                    RaisePropertyChanged("Variance_Control");
                }
            }
            get
            {
                return _Variance_Control;
            }
        }

        public ContentControl Visual_Assertions_Control
        {
            set
            {
                if (_Visual_Assertions_Control != value)
                {
                    _Visual_Assertions_Control = value;
                    RaisePropertyChanged("Visual_Assertions_Control");
                }
            }
            get
            {
                return _Visual_Assertions_Control;
            }
        }

        /// <summary>
        /// Callers raise the change notification themselves after setting it.
        /// </summary>
        public string Report_Benchmark_Message { get; set; }

        /// <summary>
        /// True once the current run's cancellation source has been cancelled; false while no
        /// source exists.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            return _Task_Canceller != null && _Task_Canceller.IsCancellationRequested;
        }

        /// <summary>Makes the node the selected one, then shows the grid and lists for it.</summary>
        public void Change_Grid_Selection(Selvivik.CommonControls.Model.PowerBI.PBITestCaseBase item)
        {
            PBI_selected = item;
            Change_Grid_Selection();
        }

        /// <summary>
        /// Saves the plan's report tree: the root collection with its workspaces and their
        /// reports, inserted while the root has no saved id yet and updated afterwards.
        /// </summary>
        public void SaveReportsCollection()
        {
            if (WorkspaceCollection != null && WorkspaceCollection.Count > 0)
            {
                SaveTestCase(WorkspaceCollection[0]);
            }
        }

        /// <summary>Writes the PDF bytes to a new file under the Report folder and returns its path.</summary>
        private string CreatePdfFile(byte[] data)
        {
            return Selvivik.TestPlans.BIDataCompare.DataCompareLib.Instance.CreatePdfFile(data);
        }
    }
}
