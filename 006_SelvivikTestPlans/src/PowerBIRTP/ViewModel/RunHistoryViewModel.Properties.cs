/*
 * Exposes the run history view's selected result, its PBISettings and the selected tab index, with
 * each setter raising a change notification for the binding.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunHistoryViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The result selected in the history tree; bound two-way to the tree's selected item.
        /// </summary>
        public PBITestCaseBaseRunModel PBI_selected
        {
            get { return _PBI_selected; }
            set
            {
                _PBI_selected = value;
                OnPropertyChanged(() => PBI_selected);
            }
        }

        public PBISettings Settings
        {
            get
            {
                // Created on first read, so the getter never returns null; setting null makes the
                // next read create a fresh instance.
                if (_settings == null)
                {
                    _settings = new PBISettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public int TabSelectedIndex
        {
            get { return _TabSelectedIndex; }
            // There is no equality check, so assigning the current index still raises the
            // notification.
            set
            {
                _TabSelectedIndex = value;
                OnPropertyChanged(() => TabSelectedIndex);
            }
        }
    }
}
