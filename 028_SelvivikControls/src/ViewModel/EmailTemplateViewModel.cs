/*
 * Lets the user pick an email template from a list copied from
 * TreeModelData.Instance.emailTemplates and save it to the selected repository through DBManager.
 * OnViewModelLoaded fills TestPlanTypeList and selects its first entry. SaveCommand inserts or
 * updates the selected template and then reloads the list. The two expander flags are kept from
 * both being true, and errors while loading or saving are logged rather than thrown.
 */
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Selvivik.Controls.ViewModel
{
    public class EmailTemplateViewModel : ViewModelBase, IViewModel
    {
        private ContentControl _ownerControl;
        private emailTemp _selectedTpType;
        private bool _IsExpanderDetails;
        private string _MailSubjectTemplate;
        private DelegateCommand _saveCommand;
        private Views.TPRunEmail emailTemplate;
        private bool _IsExpanderSummary = true;
        public EmailTemplateViewModel(ContentControl OwnerWindow)
        {
        }

        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
            GetTestPlanTypes();
            // An empty list gives a null selection, which SaveClickAction then treats as nothing
            // to save.
            SelectedTpType = TestPlanTypeList.FirstOrDefault();
        }

        public void RefreshModelLoaded()
        {
        }

        public ContentControl OwnerControl
        {
            get
            {
                return _ownerControl;
            }
            set
            {
                _ownerControl = value;
            }
        }

        private List<emailTemp> _testPlanTypeList = new List<emailTemp>();

        public List<emailTemp> TestPlanTypeList
        {
            get
            {
                if (_testPlanTypeList == null)
                {
                    _testPlanTypeList = new List<emailTemp>();
                }
                // Each read sorts by Id and stores the sorted copy back without a notification, so
                // the list comes back in ascending Id order even after the setter assigns an
                // unsorted one.
                _testPlanTypeList = _testPlanTypeList.OrderBy(r => r.Id).ToList();
                return _testPlanTypeList;
            }
            set
            {
                _testPlanTypeList = value;
                OnPropertyChanged(() => TestPlanTypeList);
            }
        }

        public emailTemp SelectedTpType
        {
            get
            {
                return _selectedTpType;
            }
            set
            {
                _selectedTpType = value;
                OnPropertyChanged(() => SelectedTpType);
            }
        }

          public bool IsExpanderSummary
        {
            get
            {
                return _IsExpanderSummary;
            }
            set
            {
                _IsExpanderSummary = value;
                // Turning one expander on turns the other off, while turning one off leaves the
                // other alone, so both can be false but never both true. Example: setting Details
                // to true sets Summary to false, and that setter does not touch Details again.
                if (_IsExpanderSummary)
                {
                    IsExpanderDetails = false;
                }
                OnPropertyChanged(() => IsExpanderSummary);
            }
        }

        public bool IsExpanderDetails
        {
            get
            {
                return _IsExpanderDetails;
            }
            set
            {
                _IsExpanderDetails = value;
                if (_IsExpanderDetails)
                {
                    IsExpanderSummary = false;
                }
                OnPropertyChanged(() => IsExpanderDetails);
            }
        }

        public string MailSubjectTemplate
        {
            get
            {
                return _MailSubjectTemplate;
            }
            set
            {
                _MailSubjectTemplate = value;
                OnPropertyChanged(() => MailSubjectTemplate);
            }
        }

        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveClickAction);
                }
                return _saveCommand;
            }
        }

        public TestPlansData TPData
        {
            get
            {
                return TestPlansData.Instance;
            }
        }

        private void SaveClickAction(object obj)
        {
            try
            {
                if (SelectedTpType != null)   
                {
                    // An Id of 0 marks a template not yet stored; the insert returns the new Id,
                    // which is written back so the next save updates it instead of inserting it
                    // again.
                    if (SelectedTpType.Id == 0)
                        SelectedTpType.Id = DBManager.SaveEmail_templates(TreeModelData.Instance.SelectedRepository, SelectedTpType);
                    else
                        DBManager.UpdateEmail_templates(TreeModelData.Instance.SelectedRepository, SelectedTpType);
                    // Reloading replaces TestPlanTypeList but keeps SelectedTpType on the object
                    // just saved.
                    GetTestPlanTypes();
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void GetTestPlanTypes()
        {
            try
            {
                // Takes a fresh list copy of the shared emailTemplates collection; if that throws,
                // the previous list stays in place.
                TestPlanTypeList = TreeModelData.Instance.emailTemplates.ToList();
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
