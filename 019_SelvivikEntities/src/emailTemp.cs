/*
 * Notifying view-model for one e-mail template record: an id, a numeric test plan type, the test
 * plan and display names, and four template strings (main, subject, pass and fail). Every setter
 * stores the value as given and raises a change notification. Nothing is validated or defaulted,
 * so the strings start as null.
 */
namespace Selvivik.Entities
{
    public class emailTemp : SelvivikViewModelBase
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        /// <summary>
        /// A plain int, so any number is accepted; this class does not check what it stands for.
        /// </summary>
        private int _testPlanType;
        public int TestPlanType
        {
            get { return _testPlanType; }
            set
            {
                _testPlanType = value;
                OnPropertyChanged(() => TestPlanType);
            }
        }

        private string _TestPlanName;
        public string TestPlanName
        {
            get { return _TestPlanName; }
            set
            {
                _TestPlanName = value;
                OnPropertyChanged(() => TestPlanName);
            }
        }
        private string _DisplayName;
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }
        private string _mainTemplate;
        public string MainTemplate
        {
            get { return _mainTemplate; }
            set
            {
                _mainTemplate = value;
                OnPropertyChanged(() => MainTemplate);
            }
        }
        private string _subjectTemplate;
        public string SubjectTemplate
        {
            get { return _subjectTemplate; }
            set
            {
                _subjectTemplate = value;
                OnPropertyChanged(() => SubjectTemplate);
            }
        }
        /// <summary>
        /// SubPassTemplate and SubFailTemplate are stored as separate values; this class does not
        /// choose between them.
        /// </summary>
        private string _subPassTemplate;
        public string SubPassTemplate
        {
            get { return _subPassTemplate; }
            set
            {
                _subPassTemplate = value;
                OnPropertyChanged(() => SubPassTemplate);
            }
        }
        private string _subFailTemplate;
        public string SubFailTemplate
        {
            get { return _subFailTemplate; }
            set
            {
                _subFailTemplate = value;
                OnPropertyChanged(() => SubFailTemplate);
            }
        }
    }
}
