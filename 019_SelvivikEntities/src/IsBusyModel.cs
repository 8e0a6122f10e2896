/*
 * Holds the observable state behind a busy indicator: a busy flag, a secondary loading flag,
 * display content and a progress value, each raising change notification when set. The
 * SetBusyIndicator overloads set content, flag and progress together, while the other helpers
 * change only one or two of them.
 */
using Telerik.Windows.Controls;


namespace Selvivik.Entities
{
    public partial class IsBusyModel : ViewModelBase
    {
        bool _isBusy = false;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);

            }
        }
        bool _isStillLoadingData;

        public bool IsStillLoadingData
        {
            get { return _isStillLoadingData; }
            set
            {
                _isStillLoadingData = value;
                OnPropertyChanged(() => IsStillLoadingData);
            }
        }
        object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged(() => Content);
            }
        }
        private double progressValue;

        public double ProgressValue
        {
            get { return progressValue; }
            set
            {
                // Only an actual change notifies, and it also re-announces Content so bindings
                // that show content next to progress refresh too.
                if (progressValue != value)
                {
                    progressValue = value;
                    OnPropertyChanged(() => ProgressValue);
                    OnPropertyChanged(() => Content);
                }
            }
        }
        public void SetBusyIndicator(bool isBusy, object content)
        {
            SetBusyIndicator(isBusy, content, 0);
        }
        public void SetBusyIndicator(bool isBusy, object content, double progress)
        {

            // Content is assigned before IsBusy, so anything reacting to IsBusy turning on already
            // finds the new content.
            Content = content;
            IsBusy = isBusy;
            ProgressValue = progress;
        }
        public void SetBusyIndicator(bool isBusy)
        {
            // Clears the content to an empty string and resets progress to 0.
            this.SetBusyIndicator(isBusy, string.Empty, 0);
        }

        /// <summary>Sets the busy state at once, on the calling thread.</summary>
        public void SetBusyIndicator_isNotAsync(bool isBusy)
        {
            // Leaves Content and ProgressValue as they were.
            IsBusy = isBusy;
        }
        public void ChangeMessage(string content)
        {
            this.Content = content;
        }

        public void ChangeProgress(double progress, object content)
        {
            this.ProgressValue = progress;
            this.Content = content;
        }
    }
}
