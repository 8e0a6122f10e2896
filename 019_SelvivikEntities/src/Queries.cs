/*
 * Holds six query strings: only-A, only-B, difference, matched, and duplicate source and target.
 * Each getter replaces a null or empty backing value with string.Empty and stores it, so callers
 * can concatenate the strings or check their length without testing for null. Setters store
 * whatever they receive, including null. The class has no base type and raises no change
 * notifications, so bindings will not see updates.
 */
namespace Selvivik.Entities
{
    public class Queries
    {
        private string _onlyAQuery;
        private string _onlyBQuery;
        private string _differenceQuery;
        private string _matchedQuery;
        private string _duplicateQuerySource;
        private string _duplicateQueryTarget;

        public string OnlyAQuery
        {
            get
            {
                if (string.IsNullOrEmpty(_onlyAQuery))
                {
                    _onlyAQuery = string.Empty;
                }
                return _onlyAQuery;
            }
            // Null is accepted here; the getter later turns it into string.Empty.
            set
            {
                _onlyAQuery = value;
            }
        }

        public string OnlyBQuery
        {
            get
            {
                if (string.IsNullOrEmpty(_onlyBQuery))
                {
                    _onlyBQuery = string.Empty;
                }
                return _onlyBQuery;
            }
            set
            {
                _onlyBQuery = value;
            }
        }

        public string DifferenceQuery
        {
            get
            {
                if (string.IsNullOrEmpty(_differenceQuery))
                {
                    _differenceQuery = string.Empty;
                }
                return _differenceQuery;
            }
            set
            {
                _differenceQuery = value;
            }
        }

        public string MatchedQuery
        {
            get
            {
                if (string.IsNullOrEmpty(_matchedQuery))
                {
                    _matchedQuery = string.Empty;
                }
                return _matchedQuery;
            }
            set
            {
                _matchedQuery = value;
            }
        }

        public string DuplicateQuerySource
        {
            get
            {
                if (string.IsNullOrEmpty(_duplicateQuerySource))
                {
                    _duplicateQuerySource = string.Empty;
                }
                return _duplicateQuerySource;
            }
            set
            {
                _duplicateQuerySource = value;
            }
        }

        public string DuplicateQueryTarget
        {
            get
            {
                if (string.IsNullOrEmpty(_duplicateQueryTarget))
                {
                    _duplicateQueryTarget = string.Empty;
                }
                return _duplicateQueryTarget;
            }
            set
            {
                _duplicateQueryTarget = value;
            }
        }
    }
}
