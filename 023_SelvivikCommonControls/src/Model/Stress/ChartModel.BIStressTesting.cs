namespace Selvivik.CommonControls.Model.Stress
{
    public partial class ChartModel
    {
        private bool _status = true;
        /// <summary>
        /// Whether the point's series is shown in the run-history line chart.
        /// </summary>
        public bool Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged<bool>(() => this.Status);
            }
        }
    }

    public partial class ChartStatusModel
    {
        private bool _status = true;
        /// <summary>
        /// Whether the point's series is shown in the run-history status chart.
        /// </summary>
        public bool Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged<bool>(() => this.Status);
            }
        }
    }
}
