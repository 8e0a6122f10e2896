namespace Selvivik.Controls.ViewModel
{
    public partial class MainControlViewModel
    {
        private bool _busyCursor;
        /// <summary>
        /// Set while a test plan action (a delete) runs, for the test plans page to show it busy.
        /// </summary>
        public bool BusyCursor
        {
            get { return _busyCursor; }
            set
            {
                _busyCursor = value;
                OnPropertyChanged(() => BusyCursor);
            }
        }

        /// <summary>
        /// After the plans were reloaded: the test plans page shows the tree data's collection again,
        /// not a copy set before.
        /// </summary>
        private void RefreshTestPlansGridCollection()
        {
            _testPlanCollection = null;
            OnPropertyChanged(() => TestPlanCollection);
        }
    }
}
