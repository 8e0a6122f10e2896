using System.Collections.ObjectModel;
using System.Windows;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Shows Tableau filters (and the worksheets they apply to) in a TableauFiltersView for review
    /// or editing; OK accepts the edited collections, which GetFiltersCollection and
    /// GetWorksheetsCollection hand back. Given a connection and report but no filters, it reads
    /// the report's filters when it opens.
    /// </summary>
    public partial class TableauFiltersWindow : RadWindow
    {
        private readonly FilterControlViewModel viewModel;

        public TableauFiltersWindow(ObservableCollection<TableauFilter> filters)
            : this(new FilterControlViewModel(filters))
        {
        }

        public TableauFiltersWindow(ObservableCollection<TableauFilter> filters, BIModel biConnection, string reportUrl, ObservableCollection<VizObject> worksheets, bool isReadOnly, bool isDefaultFilter)
            : this(new FilterControlViewModel(filters, biConnection, reportUrl, worksheets, isReadOnly))
        {
            IsDefaultFilter = isDefaultFilter;
            if ((filters == null || filters.Count == 0) && biConnection != null && !string.IsNullOrEmpty(reportUrl))
                Loaded += async (s, e) => await viewModel.RefreshFilters();
        }

        private TableauFiltersWindow(FilterControlViewModel model)
        {
            InitializeComponent();
            viewModel = model;
            DataContext = viewModel;
            filtersHost.Content = new TableauFiltersView();
            Owner = Application.Current != null ? Application.Current.MainWindow : null;
        }

        /// <summary>Whether the filters shown are the report's defaults rather than applied ones.</summary>
        public bool IsDefaultFilter { get; private set; }

        public bool IsReadOnly
        {
            get { return viewModel.ReadOnly; }
            set { viewModel.ReadOnly = value; }
        }

        public ObservableCollection<TableauFilter> GetFiltersCollection()
        {
            return viewModel.FiltersCollection;
        }

        public ObservableCollection<VizObject> GetWorksheetsCollection()
        {
            return viewModel.WorksheetsCollection;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
