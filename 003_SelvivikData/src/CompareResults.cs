/*
 * Carries the outcome of a data comparison as plain settable values: whether the comparison ran,
 * whether the data matched, tables of matched rows, unmatched rows and differences, a count of
 * compared rows and an error text.
 */
using System.Data;

namespace Selvivik.Data
{
    public class CompareResults
    {
        /// <summary>
        /// Both flags start false, so a result that no code fills in reads as not compared and not
        /// equal.
        /// </summary>
        private bool _IsDataEqual = false;

        public bool IsDataEqual
        {
            get { return _IsDataEqual; }
            set { _IsDataEqual = value; }
        }
        private bool _SuccessfullyCompared = false;

        public bool SuccessfullyCompared
        {
            get { return _SuccessfullyCompared; }
            set { _SuccessfullyCompared = value; }
        }

        /// <summary>
        /// Each table starts as an empty DataTable with no columns, so readers get an empty table
        /// rather than null unless a caller assigns null.
        /// </summary>
        private DataTable _dtUnMatched = new DataTable();
        public DataTable dtUnMatched
        {
            get { return _dtUnMatched; }
            set { _dtUnMatched = value; }
        }
        private DataTable _dtMatched = new DataTable();
        public DataTable dtMatched
        {
            get { return _dtMatched; }
            set { _dtMatched = value; }
        }
        private DataTable _dtDifferences = new DataTable();
        public DataTable dtDifferences
        {
            get { return _dtDifferences; }
            set { _dtDifferences = value; }
        }

        private string _ErrMsg = string.Empty;
        public string ErrMsg
        {
            get { return _ErrMsg; }
            set { _ErrMsg = value; }
        }
        /// <summary>
        /// Starts at 0; nothing in this class ties it to the row counts of the tables above.
        /// </summary>
        private int _ComparedRows = 0;

        public int ComparedRows
        {
            get { return _ComparedRows; }
            set { _ComparedRows = value; }
        }
    }
}
