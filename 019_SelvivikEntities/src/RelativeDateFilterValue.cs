/*
 * A relative date filter value with a selected flag plus anchor date, period, range and RangeN
 * settings; all four settings are kept as unparsed strings, and every setter raises a change
 * notification.
 */
using System;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    public class RelativeDateFilterValue : ViewModelBase, IFilterValue
    {
        private bool _selected;

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                OnPropertyChanged(() => Selected);
            }
        }

        /// <summary>
        /// Stored as text rather than a DateTime, so no date format is checked on assignment.
        /// </summary>
        private string _anchorDate;

        public string AnchorDate
        {
            get { return _anchorDate; }
            set { _anchorDate = value; OnPropertyChanged(() => AnchorDate); }
        }

        private string _period;

        public string Period
        {
            get { return _period; }
            set { _period = value; OnPropertyChanged(() => Period); }
        }

        private string _range;

        public string Range
        {
            get { return _range; }
            set { _range = value; OnPropertyChanged(() => Range); }
        }

        private string _rangeN;

        /// <summary>
        /// Kept as a string like the other settings; any parsing is left to the code that reads it.
        /// </summary>
        public string RangeN
        {
            get { return _rangeN; }
            set { _rangeN = value; OnPropertyChanged(() => RangeN); }
        }
    }
}
