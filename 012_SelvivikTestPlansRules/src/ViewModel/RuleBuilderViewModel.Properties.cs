/*
 * Holds the rule builder's current date and raises a change notification on every set, even when
 * the value is unchanged.
 */
using System;

namespace Selvivik.TestPlans.Rules.ViewModel
{
    public partial class RuleBuilderViewModel
    {
        private DateTime _currentDate;

        public DateTime CurrentDate
        {
            get => _currentDate;
            set
            {
                _currentDate = value;
                OnPropertyChanged(() => CurrentDate);
            }
        }
    }
}
