/*
 * Holds the observable state of one test-case run for display: row counts, duplicate counts and
 * texts, match figures, durations, stage statuses and status icon paths. Every setter stores its
 * value and raises a change notification through the Telerik ViewModelBase, so bound views
 * refresh. Some setters also drive other properties. Setting OnlySourceCount, OnlyTargetCount or
 * DifferencesCount sets a foreground colour through GetColor. Setting a non-empty TestCaseStatus,
 * SourceStatus, TargetStatus or MappingStatus sets an icon path through GetImage. ValueLabelPair
 * is a small integer/label pair declared alongside.
 */
using System;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Plain pair of an integer and its display text with no change notification, so edits made
    /// after binding do not refresh a view.
    /// </summary>
    public class ValueLabelPair
    {
        public int Value { get; set; }
        public string Label { get; set; }
    }
    public class RunStatus : ViewModelBase
    {
        /// <summary>
        /// Backing fields. Each string field without an initializer starts as null, and its
        /// property getter replaces null with string.Empty on first read.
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
        private string _testCasestatus;
        private string _sourceDuration;
        private string _targetDuration;
        private string _alm_status;
        private string _alm_Message;

        /// <summary>
        /// Initial display values before any run data arrives: counts in black, "0 sec" for the
        /// test case, "Not Started" for each stage, and the queued icon for the test case and every
        /// stage. The icons are set directly rather than through GetImage, but they match what
        /// GetImage returns for "Not Started".
        /// </summary>
        private string _onlySourceForeground = "Black";
        private string _onlyTargetForeground = "Black";
        private string _diffForeground = "Black";
        private string _testCaseImage = "../Images/statusQueued.png";
        private string _testCaseDuration = "0 sec";
        private string _targetStatus = "Not Started";
        private string _sourceStatus = "Not Started";
        private string _mappingStatus = "Not Started";
        private string _sourceImage = "../Images/statusQueued.png";
        private string _targetImage = "../Images/statusQueued.png";
        private string _validationImage = "../Images/statusQueued.png";
        /// <summary>
        /// The totals are numeric longs, while the per-category counts further down are strings;
        /// only the strings pass through GetColor.
        /// </summary>
        public long TargetCount
        {
            get
            {
                return _targetCount;
            }
            set
            {
                _targetCount = value;

                // No setter compares the old and new values, so assigning the same value again
                // still raises a notification. The lambda supplies the property name from the
                // expression rather than from a string literal.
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
                // A null or empty backing value is turned into string.Empty on read, so bindings
                // never receive null; this write happens in the getter and raises no notification.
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
        /// Unlike the three count foregrounds, this colour is not derived from
        /// SourceDuplicatesCount or any other value; it reads as empty until a caller sets it.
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
        /// <summary>
        /// Like SourceDuplicatesForeground, this is set only by callers and reads as empty until
        /// then.
        /// </summary>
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
                // The colour is set before the count's own notification fires, so a listener
                // reacting to OnlySourceCount already finds the matching colour. For example, "3"
                // gives "Red" and "" gives "Green".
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
                // Same order as OnlySourceCount: the colour is set first, then the count
                // notification fires. A null value parses as 0 and shows "Green".
                OnlyTargetForeground = GetColor(value);

                OnPropertyChanged(() => OnlyTargetCount);
            }
        }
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
                // Text that is not a plain whole number, such as "1,200" or "n/a", fails to parse
                // and shows "Green".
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
        /// Match figures are stored as preformatted strings. Nothing here computes the percentages
        /// from the counts, so callers must keep the two consistent.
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
        public string OnlySourceForeground
        {
            get
            {
                return _onlySourceForeground;
            }
            set
            {
                _onlySourceForeground = value;

                OnPropertyChanged(() => OnlySourceForeground);
            }
        }
        public string OnlyTargetForeground
        {
            get
            {
                return _onlyTargetForeground;
            }
            set
            {
                _onlyTargetForeground = value;

                OnPropertyChanged(() => OnlyTargetForeground);
            }

        }
        public string DiffForeground
        {
            get
            {
                return _diffForeground;
            }
            set
            {
                _diffForeground = value;

                OnPropertyChanged(() => DiffForeground);
            }

        }
        /// <summary>
        /// Parses the text as an int. When parsing fails, TryParse leaves _count at 0, so
        /// unparseable text gives "Green", and so does anything above int.MaxValue, such as
        /// "3000000000". Only values greater than zero give "Red"; "-1" gives "Green".
        /// </summary>
        private string GetColor(string count)
        {
            int _count = 0;
            int.TryParse(count, out _count);
            if(_count > 0)
            {
                return "Red";
            }
            return "Green";
        }
        public string TestCaseStatus
        {
            get
            {
                // Unlike the stage statuses, which start as "Not Started", the test-case status
                // starts as null and reads as an empty string.
                if (string.IsNullOrEmpty(_testCasestatus))
                {
                    _testCasestatus = string.Empty;
                }              

                return _testCasestatus;
            }
            set
            {
                _testCasestatus = value;
                // As with SourceStatus, TargetStatus and MappingStatus, an empty value keeps the
                // current icon.
                if (!string.IsNullOrEmpty(value))
                {
                    TestCaseImage = GetImage(value);
                }
                OnPropertyChanged(() => TestCaseStatus);
            }
        }
        public string TestCaseImage
        {
            get
            {
                return _testCaseImage;
            }
            set
            {
                _testCaseImage = value;

                OnPropertyChanged(() => TestCaseImage);
            }
        }
        public string TestCaseDuration
        {
            get
            {
                return _testCaseDuration;
            }
            set
            {
                _testCaseDuration = value;

                 OnPropertyChanged(() => TestCaseDuration);
            }
        }
        /// <summary>
        /// Unlike TestCaseStatus, this getter does not normalize: after null is assigned it returns
        /// null, and TargetImage keeps its previous path.
        /// </summary>
        public string TargetStatus
        {
            get
            {
                return _targetStatus;
            }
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
            get
            {
                return _sourceStatus;
            }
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
        /// Maps a status to an icon path. "success" gives the success icon; "failure", "failed" and
        /// "aborted" share the failure icon; "running" gives the running icon; "queued" and any
        /// other text, such as "Not Started", give the queued icon. A null argument throws on
        /// ToLower, and the setters here skip null and empty values before calling.
        /// </summary>
        public string GetImage(string value)
        {
            string Img = string.Empty;
            // Lowercasing uses the current culture and makes matching case-insensitive, so
            // "SUCCESS" and "Failed" match their cases.
            switch (value.ToLower())
            {
                case "success":
                    Img = "../Images/statusSucess.png";
                    break;
                case "failure":
                case "failed":
                    Img = "../Images/statusFailure.png";
                    break;
                case "queued":
                    Img = "../Images/statusQueued.png";
                    break;
                case "running":
                    Img = "../Images/statusRunning.png";
                    break;
                case "aborted":
                    Img = "../Images/statusFailure.png";
                    break;
                default:
                    Img = "../Images/statusQueued.png";
                    break;
            }
            return Img;
        }
        /// <summary>
        /// The mapping stage's icon is stored in ValidationImage, not in a property named after
        /// mapping, so a view showing it must bind to ValidationImage.
        /// </summary>
        public string MappingStatus
        {
            get
            {
                return _mappingStatus;
            }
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
        /// Stage durations are free text with no default and read as empty until set, while
        /// TestCaseDuration starts at "0 sec" and is not normalized.
        /// </summary>
        public string SourceDuration
        {
            get
            {
                if (string.IsNullOrEmpty(_sourceDuration))
                {
                    _sourceDuration = string.Empty;
                }

                return _sourceDuration;
            }
            set
            {
                _sourceDuration = value;

                OnPropertyChanged(() => SourceDuration);
            }
        }
        public string TargetDuration
        {
            get
            {
                if (string.IsNullOrEmpty(_targetDuration))
                {
                    _targetDuration = string.Empty;
                }

                return _targetDuration;
            }
            set
            {
                _targetDuration = value;

                OnPropertyChanged(() => TargetDuration);
            }
        }

        public string SourceImage
        {
            get
            {
                return _sourceImage;
            }
            set
            {
                _sourceImage = value;

                OnPropertyChanged(() => SourceImage);
            }

        }
        public string TargetImage
        {
            get
            {
                return _targetImage;
            }
            set
            {
                _targetImage = value;

                OnPropertyChanged(() => TargetImage);
            }

        }

        public string ValidationImage
        {
            get
            {
                return _validationImage;
            }
            set
            {
                _validationImage = value;

                OnPropertyChanged(() => ValidationImage);
            }

        }
        /// <summary>
        /// Alm_Status and Alm_Message are stored texts only; nothing here derives them or reacts to
        /// them.
        /// </summary>
        public string Alm_Status
        {
            get
            {
                if (string.IsNullOrEmpty(_alm_status))
                {
                    _alm_status = string.Empty;
                }

                return _alm_status;
            }
            set
            {
                _alm_status = value;

                OnPropertyChanged(() => Alm_Status);
            }
        }
        public string Alm_Message
        {
            get
            {
                if (string.IsNullOrEmpty(_alm_Message))
                {
                    _alm_Message = string.Empty;
                }

                return _alm_Message;
            }
            set
            {
                _alm_Message = value;

                OnPropertyChanged(() => Alm_Message);
            }
        }

    }
}
