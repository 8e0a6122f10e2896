/*
 * Shows stress-run web details one page at a time. SourceData holds the full set, DisplayList
 * holds its distinct page names, and setting SelectedPage rebuilds Data as the rows for that page
 * ordered by RUN_TIME. Zoom and PanOffset are plain bindable values that start at a threefold
 * horizontal zoom and a large negative horizontal offset. The constructor that takes data picks
 * the alphabetically first page name, so Data is filled as soon as the view model is built.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public class StressRunReportViewModel : SelvivikViewModelBase
    {
        #region Properties

        private Point _panOffset;
        public Point PanOffset
        {
            get { return _panOffset; }
            set
            {
                // Notifies only on an actual change, unlike Data, SourceData and DisplayList,
                // which raise PropertyChanged on every assignment.
                if (_panOffset != value)
                {
                    _panOffset = value;

                    this.OnPropertyChanged("PanOffset");
                }
            }
        }

        private Size _zoom;
        public Size Zoom
        {
            get { return _zoom; }
            set
            {
                if (_zoom != value)
                {
                    _zoom = value;

                    this.OnPropertyChanged("Zoom");
                }
            }
        }

        private ObservableCollection<StressRunWebDetails> _data;
        public ObservableCollection<StressRunWebDetails> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.OnPropertyChanged(() => this.Data);
            }
        }

        private ObservableCollection<StressRunWebDetails> _sourceData;
        public ObservableCollection<StressRunWebDetails> SourceData
        {
            get { return _sourceData; }
            set
            {
                _sourceData = value;
                this.OnPropertyChanged(() => this.SourceData);
            }
        }

        private ObservableCollection<string> _displayList = new ObservableCollection<string>();
        public ObservableCollection<string> DisplayList
        {
            get { return _displayList; }
            set
            {
                _displayList = value;
                OnPropertyChanged(() => this.DisplayList);
            }
        }

        private string _selectedPage;
        public string SelectedPage
        {
            get
            {
                // A null backing value is turned into an empty string, so readers never get null.
                if (string.IsNullOrEmpty(_selectedPage))
                {
                    _selectedPage = string.Empty;
                };
                return _selectedPage;
            }
            set
            {
                _selectedPage = value;
                OnPropertyChanged(() => this.SelectedPage);
                // UpdateDataSource filters SourceData, so this setter expects SourceData to be
                // set, which the parameterless constructor does not do.
                UpdateDataSource(value);
            }
        }

        #endregion
        #region Constructors
        public StressRunReportViewModel()
        {
            this.Zoom = new Size(3.0, 1);
            this.PanOffset = new Point(-10000, 0);
        }
        public StressRunReportViewModel(ObservableCollection<StressRunWebDetails> sourcedata)
        {
            this.Zoom = new Size(3.0, 1);
            this.PanOffset = new Point(-10000, 0);

            this.SourceData = sourcedata;

            if (this.SourceData != null && this.SourceData.Count > 0)
            {
                // Distinct keeps page names in first-seen order; sorting is applied only when
                // choosing the initial page below.
                DisplayList = new ObservableCollection<string>(this.SourceData.Select(s => s.PageName).Distinct());
                if (DisplayList != null && DisplayList.Count > 0)
                {
                    SelectedPage = DisplayList.OrderBy(o => o).FirstOrDefault();
                    // The SelectedPage setter has already filtered Data for this page, and this
                    // call builds the same collection again.
                    UpdateDataSource(SelectedPage);
                }
            }
        }
        #endregion
        void UpdateDataSource(string pageName)
        {
            // A new collection is built each time, so a binding to Data sees one property change.
            // Only rows whose PageName equals pageName exactly, by ordinal string equality, are
            // kept.
            Data = new ObservableCollection<StressRunWebDetails>(SourceData.Where(s => s.PageName == pageName).OrderBy(r => r.RUN_TIME));
        }
    }
}
