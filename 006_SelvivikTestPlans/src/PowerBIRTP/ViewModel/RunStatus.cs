/*
 * Holds the live progress and result figures of one test case run as bindable properties for a UI.
 * Every setter stores its value and raises a change notification through the Telerik ViewModelBase
 * so bound views refresh. Some setters also update a companion property: the only-in-source,
 * only-in-target and differences counts pick a Red or Green foreground through GetColor, and the
 * test case, source, target and mapping statuses pick an icon path through GetImage. Many string
 * getters turn a null field into an empty string, so consumers read empty text rather than null
 * before anything is set.
 */
using System;
using System.Linq.Expressions;
using Telerik.Windows.Controls;
namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public class RunStatus : ViewModelBase
    {
        /// <summary>
        /// Row totals and duplicate counts are kept as numbers, while the other count and
        /// percentage fields below hold text that is shown as given.
        /// </summary>
        private long _targetCount;
        private long _TargetDuplicatesCount;
        private long _SourceDuplicatesCount;
        private string _SourceDuplicates;
        private string _SourceDuplicatesForeground;
        private string _targetDuplicatesForeground;
        private string _TargetDuplicates;
        private long _sourceCount;
        private string _onlySourceCount;
        private string _onlyTargetCount;
        private string _differencesCount;
        private string _MatchedRowCount;
        private string _unmatchedCount;
        private string _unmatchedPercentage;
        private string _matchedCount;
        private string _matchedPercentage;
        /// <summary>
        /// The three comparison foregrounds start Black and change to Red or Green only once the
        /// matching count is assigned.
        /// </summary>
        private string _onlySourceForeground = "Black";
        private string _onlyTargetForeground = "Black";
        private string _diffForeground = "Black";
        private string _testCasestatus;
        /// <summary>
        /// Status icons start at the queued image, the same path GetImage returns for the default
        /// "Not Started" statuses, so the first status update keeps a consistent look.
        /// </summary>
        private string _testCaseImage = "../Images/statusQueued.png";
        private string _testCaseDuration = "0 sec";
        private string _targetStatus = "Not Started";
        private string _sourceDuration;
        private string _targetDuration;
        private string _sourceStatus = "Not Started";
        private string _mappingStatus = "Not Started";
        private string _sourceImage = "../Images/statusQueued.png";
        private string _targetImage = "../Images/statusQueued.png";
        private string _validationImage = "../Images/statusQueued.png";
        private string _alm_status;
        private string _alm_Message;
        public long TargetCount
        {
            get
            {
                return _targetCount;
            }
            set
            {
                _targetCount = value;
                // OnPropertyChanged takes a lambda naming the property, so the notification
                // follows a rename of the property instead of relying on a string literal.
                OnPropertyChanged(() => TargetCount);
            }
        }

        public long TargetDuplicatesCount
        {
            get
            {
                return _TargetDuplicatesCount;
            }
            set
            {
                _TargetDuplicatesCount = value;
                OnPropertyChanged(() => TargetDuplicatesCount);
            }
        }

        /// <summary>
        /// Duplicate counts, their text and their colors are independent properties; setting a
        /// count does not update SourceDuplicatesText or either duplicates foreground.
        /// </summary>
        public long SourceDuplicatesCount
        {
            get
            {
                return _SourceDuplicatesCount;
            }
            set
            {
                _SourceDuplicatesCount = value;
                OnPropertyChanged(() => SourceDuplicatesCount);
            }
        }

        public string SourceDuplicatesText
        {
            get
            {
                // Normalizes a null field to an empty string and stores it, so the getter never
                // returns null; the same pattern repeats in the text getters below.
                if (string.IsNullOrEmpty(_SourceDuplicates))
                {
                    _SourceDuplicates = string.Empty;
                }
                return _SourceDuplicates;
            }
            set
            {
                _SourceDuplicates = value;
                OnPropertyChanged(() => SourceDuplicatesText);
            }
        }

        /// <summary>
        /// Unlike the three comparison foregrounds, this one has no default and no setter here
        /// derives it from a count, so it reads as empty until a caller assigns a color.
        /// </summary>
        public string SourceDuplicatesForeground
        {
            get
            {
                if (string.IsNullOrEmpty(_SourceDuplicatesForeground))
                {
                    _SourceDuplicatesForeground = string.Empty;
                }
                return _SourceDuplicatesForeground;
            }
            set
            {
                _SourceDuplicatesForeground = value;
                OnPropertyChanged(() => SourceDuplicatesForeground);
            }
        }

        public string TargetDuplicatesForeground
        {
            get
            {
                if (string.IsNullOrEmpty(_targetDuplicatesForeground))
                {
                    _targetDuplicatesForeground = string.Empty;
                }
                return _targetDuplicatesForeground;
            }
            set
            {
                _targetDuplicatesForeground = value;
                OnPropertyChanged(() => TargetDuplicatesForeground);
            }
        }

        public string TargetDuplicatesText
        {
            get
            {
                if (string.IsNullOrEmpty(_TargetDuplicates))
                {
                    _TargetDuplicates = string.Empty;
                }
                return _TargetDuplicates;
            }
            set
            {
                _TargetDuplicates = value;
                OnPropertyChanged(() => TargetDuplicatesText);
            }
        }

        public long SourceCount
        {
            get
            {
                return _sourceCount;
            }
            set
            {
                _sourceCount = value;
                OnPropertyChanged(() => SourceCount);
            }
        }

        public string OnlySourceCount
        {
            get
            {
                if (string.IsNullOrEmpty(_onlySourceCount))
                {
                    _onlySourceCount = string.Empty;
                }
                return _onlySourceCount;
            }
            set
            {
                _onlySourceCount = value;
                // The foreground is assigned before the count's own notification, so two change
                // events fire: first for OnlySourceForeground, then for OnlySourceCount.
                OnlySourceForeground = GetColor(value);
                OnPropertyChanged(() => OnlySourceCount);
            }
        }

        public string OnlyTargetCount
        {
            get
            {
                if (string.IsNullOrEmpty(_onlyTargetCount))
                {
                    _onlyTargetCount = string.Empty;
                }
                return _onlyTargetCount;
            }
            set
            {
                _onlyTargetCount = value;
                OnlyTargetForeground = GetColor(value);
                OnPropertyChanged(() => OnlyTargetCount);
            }
        }

        /// <summary>
        /// Shares GetColor with the two only-in counts, so any positive number of differences turns
        /// DiffForeground Red.
        /// </summary>
        public string DifferencesCount
        {
            get
            {
                if (string.IsNullOrEmpty(_differencesCount))
                {
                    _differencesCount = string.Empty;
                }
                return _differencesCount;
            }
            set
            {
                _differencesCount = value;
                DiffForeground = GetColor(value);
                OnPropertyChanged(() => DifferencesCount);
            }
        }

        public string MatchedRowCount
        {
            get
            {
                if (string.IsNullOrEmpty(_MatchedRowCount))
                {
                    _MatchedRowCount = string.Empty;
                }
                return _MatchedRowCount;
            }
            set
            {
                _MatchedRowCount = value;
                OnPropertyChanged(() => MatchedRowCount);
            }
        }

        /// <summary>
        /// Matched and unmatched values are stored as given, without the Red/Green coloring the
        /// comparison counts get.
        /// </summary>
        public string UnmatchedCount
        {
            get
            {
                if (string.IsNullOrEmpty(_unmatchedCount))
                {
                    _unmatchedCount = string.Empty;
                }
                return _unmatchedCount;
            }
            set
            {
                _unmatchedCount = value;
                OnPropertyChanged(() => UnmatchedCount);
            }
        }

        /// <summary>
        /// Percentages arrive as preformatted text; no arithmetic here links them to the matched or
        /// unmatched counts.
        /// </summary>
        public string UnmatchedPercentage
        {
            get
            {
                if (string.IsNullOrEmpty(_unmatchedPercentage))
                {
                    _unmatchedPercentage = string.Empty;
                }
                return _unmatchedPercentage;
            }
            set
            {
                _unmatchedPercentage = value;
                OnPropertyChanged(() => UnmatchedPercentage);
            }
        }

        public string MatchedCount
        {
            get
            {
                if (string.IsNullOrEmpty(_matchedCount))
                {
                    _matchedCount = string.Empty;
                }
                return _matchedCount;
            }
            set
            {
                _matchedCount = value;
                OnPropertyChanged(() => MatchedCount);
            }
        }

        public string MatchedPercentage
        {
            get
            {
                if (string.IsNullOrEmpty(_matchedPercentage))
                {
                    _matchedPercentage = string.Empty;
                }
                return _matchedPercentage;
            }
            set
            {
                _matchedPercentage = value;
                OnPropertyChanged(() => MatchedPercentage);
            }
        }

        /// <summary>
        /// Also settable directly, which replaces the color GetColor chose until the count is set
        /// again.
        /// </summary>
        public string OnlySourceForeground
        {
            get { return _onlySourceForeground; }
            set { _onlySourceForeground = value; OnPropertyChanged(() => OnlySourceForeground); }
        }

        public string OnlyTargetForeground
        {
            get { return _onlyTargetForeground; }
            set { _onlyTargetForeground = value; OnPropertyChanged(() => OnlyTargetForeground); }

        }

        public string DiffForeground
        {
            get { return _diffForeground; }
            set { _diffForeground = value; OnPropertyChanged(() => DiffForeground); }
        }

        /// <summary>
        /// Parses the count text, and anything that is not a positive int gives Green. For example
        /// "3" gives Red, while "0", "-2", "", null, "abc" and "1,000" all leave num at 0 or below
        /// and give Green, since TryParse with default styles rejects thousands separators and
        /// failed parses yield 0.
        /// </summary>
        private string GetColor(string count)
        {
            int num = 00;
            int.TryParse(count, out num);

            if (num > 0)
            {
                return "Red";
            }

            return "Green";
        }

        /// <summary>
        /// Unlike the step statuses, this has no initial value and reads empty, while its icon
        /// already starts at the queued image.
        /// </summary>
        public string TestCaseStatus
        {
            get
            {
                if (string.IsNullOrEmpty(_testCasestatus))
                {
                    _testCasestatus = string.Empty;
                }
                return _testCasestatus;
            }
            set
            {
                _testCasestatus = value;
                // As with the step statuses, an empty value keeps the current icon.
                if (!string.IsNullOrEmpty(value))
                {
                    TestCaseImage = GetImage(value);
                }
                OnPropertyChanged(() => TestCaseStatus);
            }
        }

        public string TestCaseImage
        {
            get { return _testCaseImage; }
            set { _testCaseImage = value; OnPropertyChanged(() => TestCaseImage); }
        }

        /// <summary>
        /// Starts as "0 sec"; no code here computes it, so callers supply the formatted duration.
        /// </summary>
        public string TestCaseDuration
        {
            get { return _testCaseDuration; }
            set { _testCaseDuration = value; OnPropertyChanged(() => TestCaseDuration); }
        }

        /// <summary>
        /// For a non-empty value, TargetImage raises its change notification before TargetStatus
        /// does.
        /// </summary>
        public string TargetStatus
        {
            get { return _targetStatus; }
            set
            {
                _targetStatus = value;
                if (!string.IsNullOrEmpty(value))
                {
                    TargetImage = GetImage(value);
                }
                OnPropertyChanged(() => TargetStatus);
            }
        }
        public string SourceStatus
        {
            get { return _sourceStatus; }
            set
            {

                _sourceStatus = value;
                if (!string.IsNullOrEmpty(value))
                {
                    SourceImage = GetImage(value);
                }

                OnPropertyChanged(() => SourceStatus);
            }
        }

        /// <summary>
        /// Lowercases the status first, so matching ignores case: "Success" and "SUCCESS" both give
        /// the success icon. The failure icon serves failure, failed and aborted, and any unlisted
        /// text such as "Not Started" falls back to the queued icon. A null value throws on
        /// ToLower, which the status setters avoid by checking first.
        /// </summary>
        public string GetImage(string value)
        {
            string imagePath = string.Empty;
            switch (value.ToLower())
            {
                case "success":
                    imagePath = "../Images/statusSucess.png";
                    break;
                case "failure":
                case "failed":
                    imagePath = "../Images/statusFailure.png";
                    break;
                case "queued":
                    imagePath = "../Images/statusQueued.png";
                    break;
                case "running":
                    imagePath = "../Images/statusRunning.png";
                    break;
                case "aborted":
                    imagePath = "../Images/statusFailure.png";
                    break;
                default:
                    imagePath = "../Images/statusQueued.png";
                    break;

            }
            return imagePath;
        }

        /// <summary>
        /// The mapping status drives ValidationImage; there is no separate mapping image property.
        /// </summary>
        public string MappingStatus
        {
            get { return _mappingStatus; }
            set
            {
                _mappingStatus = value;
                if (!string.IsNullOrEmpty(value))
                {
                    ValidationImage = GetImage(value);
                }
                OnPropertyChanged(() => MappingStatus);
            }
        }

        /// <summary>
        /// Durations have no default text, so they read empty until the run reports them.
        /// </summary>
        public string SourceDuration
        {
            get {

                if (string.IsNullOrEmpty(_sourceDuration))
                {
                    _sourceDuration = string.Empty;
                }
                return _sourceDuration;
            }
            set { _sourceDuration = value; OnPropertyChanged(() => SourceDuration); }
        }
        public string TargetDuration
        {
            get {

                if (string.IsNullOrEmpty(_targetDuration))
                {
                    _targetDuration = string.Empty;
                }
                return _targetDuration;
            }
            set { _targetDuration = value; OnPropertyChanged(() => TargetDuration); }
        }
        /// <summary>
        /// The three image paths are normally set through the status setters above, but their
        /// setters are public and take any path directly.
        /// </summary>
        public string SourceImage
        {
            get { return _sourceImage; }
            set { _sourceImage = value; OnPropertyChanged(() => SourceImage); }
        }

        public string TargetImage
        {
            get { return _targetImage; }
            set { _targetImage = value; OnPropertyChanged(() => TargetImage); }
        }

        public string ValidationImage
        {
            get { return _validationImage; }
            set { _validationImage = value; OnPropertyChanged(() => ValidationImage); }
        }

        /// <summary>
        /// Plain text with the same null-to-empty getter; nothing in this class derives either
        /// value.
        /// </summary>
        public string Alm_Status
        {
            get {
                if (string.IsNullOrEmpty(_alm_status))
                {
                    _alm_status = string.Empty;
                }
                return _alm_status;
            }
            set { _alm_status = value; OnPropertyChanged(() => Alm_Status); }
        }

        public string Alm_Message
        {
            get {
                if (string.IsNullOrEmpty(_alm_Message))
                {
                    _alm_Message = string.Empty;
                }
                return _alm_Message;
            }
            set { _alm_Message = value; OnPropertyChanged(() => Alm_Message); }
        }


    }
}
