using System.Collections.ObjectModel;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// The marks of a Tableau view as the marks window and the marks step edit them: the window
    /// hands in the collection it was given and reads it back from MarksCollection after saving.
    /// </summary>
    public class MarksControlViewModel : ViewModelBase, IViewModel
    {
        private ObservableCollection<TableauMark> _marksCollection;
        private ProgressBarItem _currentStep;

        public MarksControlViewModel() : this(new ObservableCollection<TableauMark>())
        {
        }

        public MarksControlViewModel(ObservableCollection<TableauMark> marks)
        {
            _marksCollection = marks ?? new ObservableCollection<TableauMark>();
        }

        public ObservableCollection<TableauMark> MarksCollection
        {
            get { return _marksCollection; }
            set { _marksCollection = value; OnPropertyChanged(() => MarksCollection); }
        }

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        public void DisposeViewModel()
        {
        }
    }
}
