/*
 * Holds the figures and statuses of one run as a bindable view-model: counts, count texts,
 * durations, status words and the image paths and colour names derived from them. Each setter
 * stores its value and then raises a change notification through the base class's
 * OnPropertyChanged, even when the value is unchanged. Some setters also write a second property:
 * the three count texts set their foreground colour through GetColor, and the four status words
 * set their image path through GetImage. The derived property is always written first, so its
 * notification is raised before the one for the property that was set. Most text getters replace a
 * null field with an empty string.
 */
using System;

using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Plain pair of an integer and a string, with no logic of its own.
    /// </summary>
    public class ValueLabelPair
    {
        public int Value { get; set; }
        public string Label { get; set; }
    }
    public class RunStatus : ViewModelBase
    {
        /// <summary>
        /// Numeric counts start at zero and are held as long, so they are not limited to the int
        /// range.
        /// </summary>
        private long _targetCount = 0;
        private long _TargetUniqueCount = 0;
        private long _SourceUniqueCount = 0;
        private long _TargetDuplicatesCount = 0;
        private long _SourceDuplicatesCount = 0;
        /// <summary>
        /// Text fields start as null; their getters replace null with string.Empty on first read.
        /// </summary>
        private string _SourceDuplicates;
        private string _SourceDuplicatesForeground;
        private string _targetDuplicatesForeground;
        private string _TargetDuplicates;
        private string _TargetUniqueText;
        private string _SourceUniqueText;
        private long _sourceCount = 0;
        private string _onlySourceCount;
        private string _onlyTargetCount;
        private string _differencesCount;
        private string _MatchedRowCount;
        private string _unmatchedCount;
        private string _unmatchedPercentage;
        private string _matchedCount;
        private string _matchedPercentage;
		/// <summary>
		/// Unlike most text fields, this one is never normalised, so TestCaseStatus reads as null
		/// until it is set.
		/// </summary>
		private string _testCasestatus;
        private string _sourceDuration;
        private string _targetDuration;
        private string _alm_status;
        private string _alm_Message;
        public long TargetCount
        {
            get { return _targetCount; }
            set { _targetCount = value; OnPropertyChanged(() => TargetCount); }
        }

        public long TargetUniqueCount
        {
            get { return _TargetUniqueCount; }
            set { _TargetUniqueCount = value; OnPropertyChanged(() => TargetUniqueCount); }
        }

        public long SourceUniqueCount
        {
            get { return _SourceUniqueCount; }
            set { _SourceUniqueCount = value; OnPropertyChanged(() => SourceUniqueCount); }
        }

        public long TargetDuplicatesCount
        {
            get { return _TargetDuplicatesCount; }
            set { _TargetDuplicatesCount = value; OnPropertyChanged(() => TargetDuplicatesCount); }
        }

        public long SourceDuplicatesCount
        {
            get { return _SourceDuplicatesCount; }
            set { _SourceDuplicatesCount = value; OnPropertyChanged(() => SourceDuplicatesCount); }
        }

        public string SourceDuplicatesText
        {
            // Getter writes string.Empty back into the field when it is null, so later reads skip
            // the check; this write raises no change notification. The other text getters below
            // follow the same pattern.
            get 
            {
                if (string.IsNullOrEmpty(_SourceDuplicates))
                    _SourceDuplicates = string.Empty;
                return _SourceDuplicates;
            }
            set { _SourceDuplicates = value; OnPropertyChanged(() => SourceDuplicatesText); }
        }

        public string SourceDuplicatesForeground
        {
            get
            {
                if (string.IsNullOrEmpty(_SourceDuplicatesForeground))
                    _SourceDuplicatesForeground = string.Empty;
                return _SourceDuplicatesForeground;
            }
            set { _SourceDuplicatesForeground = value; OnPropertyChanged(() => SourceDuplicatesForeground); }
        }

        public string TargetDuplicatesForeground
        {
            get 
            {
                if (string.IsNullOrEmpty(_targetDuplicatesForeground))
                    _targetDuplicatesForeground = string.Empty;
                return _targetDuplicatesForeground;
            }
            set { _targetDuplicatesForeground = value; OnPropertyChanged(() => TargetDuplicatesForeground); }
        }

        public string TargetDuplicatesText
        {
            get 
            {
                if (string.IsNullOrEmpty(_TargetDuplicates))
                    _TargetDuplicates = string.Empty;
                return _TargetDuplicates;
            }
            set { _TargetDuplicates = value; OnPropertyChanged(() => TargetDuplicatesText); }
        }

        public string TargetUniqueText
        {
            get 
            {
                if (string.IsNullOrEmpty(_TargetUniqueText))
                    _TargetUniqueText = string.Empty;
                return _TargetUniqueText;
            }
            set { _TargetUniqueText = value; OnPropertyChanged(() => TargetUniqueText); }
        }

        public string SourceUniqueText
        {
            get 
            {
                if (string.IsNullOrEmpty(_SourceUniqueText))
                    _SourceUniqueText = string.Empty;
                return _SourceUniqueText;
            }
            set { _SourceUniqueText = value; OnPropertyChanged(() => SourceUniqueText); }
        }

        public long SourceCount
        {
            get { return _sourceCount; }
            set { _sourceCount = value; OnPropertyChanged(() => SourceCount); }
        }

        public string OnlySourceCount
        {
            get
            {
                if (string.IsNullOrEmpty(_onlySourceCount))
                    _onlySourceCount = string.Empty;
                return _onlySourceCount;
            }
            // The colour is set before the notification for this property is raised, so a listener
            // reacting to OnlySourceCount already sees the matching OnlySourceForeground. For
            // example, "3" gives "Red", while "0", null or "abc" give "Green".
            set
            {
                _onlySourceCount = value;
                this.OnlySourceForeground = GetColor(value);
                OnPropertyChanged(() => OnlySourceCount);
            }
        }

        public string OnlyTargetCount
        {
            get
            {
                if (string.IsNullOrEmpty(_onlyTargetCount))
                    _onlyTargetCount = string.Empty;
                return _onlyTargetCount;
            }
            // Same pattern as OnlySourceCount, driving OnlyTargetForeground through GetColor.
            set { _onlyTargetCount = value; this.OnlyTargetForeground = GetColor(value); OnPropertyChanged(() => OnlyTargetCount); }
        }

        public string DifferencesCount
        {
            get
            {
                if (string.IsNullOrEmpty(_differencesCount))
                    _differencesCount = string.Empty;
                return _differencesCount;
            }
            // Same pattern, driving DiffForeground; the matched, unmatched and percentage texts
            // below have no colour attached.
            set { _differencesCount = value; this.DiffForeground = GetColor(value); OnPropertyChanged(() => DifferencesCount); }
        }

        public string MatchedRowCount
        {
            get
            {
                if (string.IsNullOrEmpty(_MatchedRowCount))
                    _MatchedRowCount = string.Empty;
                return _MatchedRowCount;
            }
            set { _MatchedRowCount = value; OnPropertyChanged(() => MatchedRowCount); }
        }

        public string UnmatchedCount
        {
            get
            {
                if (string.IsNullOrEmpty(_unmatchedCount))
                    _unmatchedCount = string.Empty;
                return _unmatchedCount;
            }
            set { _unmatchedCount = value; OnPropertyChanged(() => UnmatchedCount); }
        }

        public string UnmatchedPercentage
        {
            get
            {
                if (string.IsNullOrEmpty(_unmatchedPercentage))
                    _unmatchedPercentage = string.Empty;
                return _unmatchedPercentage;
            }
            set { _unmatchedPercentage = value; OnPropertyChanged(() => UnmatchedPercentage); }
        }

        public string MatchedCount
        {
            get 
            {
                if (string.IsNullOrEmpty(_matchedCount))
                    _matchedCount = string.Empty;
                return _matchedCount;
            }
            set { _matchedCount = value; OnPropertyChanged(() => MatchedCount); }
        }

        public string MatchedPercentage
        {
            get
            {
                if (string.IsNullOrEmpty(_matchedPercentage))
                    _matchedPercentage = string.Empty;
                return _matchedPercentage;
            }
            set { _matchedPercentage = value; OnPropertyChanged(() => MatchedPercentage); }
        }

        /// <summary>
        /// Stays "Black" only until the first count text is set; after that GetColor allows only
        /// "Red" or "Green".
        /// </summary>
        private string _onlySourceForeground = "Black";
        public string OnlySourceForeground
        {
            get { return _onlySourceForeground; }
            set { _onlySourceForeground = value; OnPropertyChanged(() => OnlySourceForeground); }
        }

        private string _onlyTargetForeground = "Black";
        public string OnlyTargetForeground
        {
            get { return _onlyTargetForeground; }
            set { _onlyTargetForeground = value; OnPropertyChanged(() => OnlyTargetForeground); }
        }

        private string _diffForeground = "Black";
        public string DiffForeground
        {
            get { return _diffForeground; }
            set { _diffForeground = value; OnPropertyChanged(() => DiffForeground); }
        }

        /// <summary>
        /// Turns a count text into a colour name; only a value that parses to an integer above zero
        /// is "Red".
        /// </summary>
        private string GetColor(string count)
        {
            int intCount = 0;
            // On a failed parse TryParse leaves intCount at 0, so null, empty, non-numeric text,
            // "1,000" and numbers beyond int range all fall to "Green", as do zero and negative
            // values.
            int.TryParse(count, out intCount);

            if (intCount > 0)
                return "Red";
            else
                return "Green";
        }

        public string TestCaseStatus
        {
            get { return _testCasestatus; }
            // A non-empty status also replaces TestCaseImage with the icon returned by GetImage.
            set
            {
                _testCasestatus = value;
                // A null or empty status leaves TestCaseImage as it was, so clearing the status
                // does not reset the icon.
                if (!string.IsNullOrEmpty(value))
                {
                    this.TestCaseImage = GetImage(value);
                }
                OnPropertyChanged(() => TestCaseStatus);
            }
        }

        /// <summary>
        /// Relative image path shown before any status has been set.
        /// </summary>
        private string _testCaseImage = "../Images/statusQueued.png";
        public string TestCaseImage
        {
            get { return _testCaseImage; }
            set { _testCaseImage = value; OnPropertyChanged(() => TestCaseImage); }
        }

        /// <summary>
        /// Initial text shown until a duration is assigned.
        /// </summary>
        private string _testCaseDuration = "0 sec";
        public string TestCaseDuration
        {
            get { return _testCaseDuration; }
            set { _testCaseDuration = value; OnPropertyChanged(() => TestCaseDuration); }
        }

        /// <summary>
        /// The initial "Not Started" is assigned to the field directly, not through the setter, so
        /// GetImage is not called for it. GetImage would map it to the queued icon through its
        /// default branch anyway, which matches the initial _targetImage.
        /// </summary>
        private string _targetStatus = "Not Started";
        public string TargetStatus
        {
            get { return _targetStatus; }
            set
            {
                _targetStatus = value;
                // As with TestCaseStatus, only a non-empty status replaces TargetImage.
                if (!string.IsNullOrEmpty(value))
                    this.TargetImage = GetImage(value);
                OnPropertyChanged(() => TargetStatus);
            }
        }

        /// <summary>
        /// Same behaviour as TargetStatus, driving SourceImage.
        /// </summary>
        private string _sourceStatus = "Not Started";
        public string SourceStatus
        {
            get { return _sourceStatus; }
            set 
            {
                _sourceStatus = value;
                if (!string.IsNullOrEmpty(value))
                    this.SourceImage = GetImage(value);
                OnPropertyChanged(() => SourceStatus); 
            }
        }

        /// <summary>
        /// Backing field for MappingStatus, whose setter drives ValidationImage rather than an
        /// image named after it.
        /// </summary>
        private string _mappingStatus = "Not Started";

		/// <summary>
		/// Maps a status word to a relative image path, ignoring case, so "Running" and "RUNNING"
		/// both give the running icon. "failure", "failed" and "aborted" share one icon, and any
		/// unlisted word, such as "Not Started", gets the queued icon. The setters only call this
		/// with a non-empty value; a direct call with null throws from ToLower.
		/// </summary>
		public string GetImage(string value)
        {
            string image = string.Empty;
            switch(value.ToLower())
            {
                case "success":
                    image = "../Images/statusSucess.png";
                    break;
                case "failure":
                case "failed":
                    image = "../Images/statusFailure.png";
                    break;
                case "queued":
                    image = "../Images/statusQueued.png";
                    break;
                case "running":
                    image = "../Images/statusRunning.png";
                    break;
                case "aborted":
                    image = "../Images/statusFailure.png";
                    break;
                default:
                    image = "../Images/statusQueued.png";
                    break;

            }

            // Every branch assigns image, so the initial string.Empty is never returned.
            return image;
        }

        /// <summary>
        /// Only a non-empty status replaces ValidationImage; null or empty keeps the previous
        /// image.
        /// </summary>
        public string MappingStatus
        {
            get { return _mappingStatus; }
            set 
            {
                _mappingStatus = value;
                if (!string.IsNullOrEmpty(value))
                    this.ValidationImage = GetImage(value);
                OnPropertyChanged(() => MappingStatus); 
            }
        }

        /// <summary>
        /// The durations have no normalising getter and are null until set, unlike
        /// TestCaseDuration, which starts at "0 sec".
        /// </summary>
        public string SourceDuration
        {
            get { return _sourceDuration; }
            set { _sourceDuration = value; OnPropertyChanged(() => SourceDuration); }
        }

        public string TargetDuration
        {
            get { return _targetDuration; }
            set { _targetDuration = value; OnPropertyChanged(() => TargetDuration); }
        }

        /// <summary>
        /// The three stage images start at the queued icon and change only through their own setter
        /// or through the matching status setter.
        /// </summary>
        private string _sourceImage = "../Images/statusQueued.png";
        public string SourceImage
        {
            get { return _sourceImage; }
            set { _sourceImage = value; OnPropertyChanged(() => SourceImage); }
        }

        private string _targetImage = "../Images/statusQueued.png";
        public string TargetImage
        {
            get { return _targetImage; }
            set { _targetImage = value; OnPropertyChanged(() => TargetImage); }
        }

        private string _validationImage = "../Images/statusQueued.png";
        public string ValidationImage
        {
            get { return _validationImage; }
            set { _validationImage = value; OnPropertyChanged(() => ValidationImage); }
        }

        /// <summary>
        /// Normalised like the other text getters, so a binding never reads null here.
        /// </summary>
        public string Alm_Status
        {
            get 
            {
                if (string.IsNullOrEmpty(_alm_status))
                    _alm_status = string.Empty;
                return _alm_status; 
            }
            set { _alm_status = value; OnPropertyChanged(() => Alm_Status); }
        }
        
        public string Alm_Message
        {
            get 
            {
                if (string.IsNullOrEmpty(_alm_Message))
                    _alm_Message = string.Empty;
                return _alm_Message;
            }
            set { _alm_Message = value; OnPropertyChanged(() => Alm_Message); }
        }
    }
}
