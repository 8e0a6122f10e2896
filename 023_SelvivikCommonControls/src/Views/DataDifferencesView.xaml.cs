/*
 * Shows comparison results in two Telerik grids, one for unmatched and one for matched data, with
 * a DataDifferencesViewModel as the DataContext. A caller fills the view through one of the
 * SetDataBindings overloads. Each overload hands the data to the view model and then hooks the
 * CellLoaded handlers of both grids. Those handlers hide the Comparison_Result column as cells
 * load, and the unmatched grid also turns a cell red when its text holds "Outcome : Fail". A
 * grouping handler stops the unmatched grid from being grouped by that hidden column and shows an
 * alert instead.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common;
using Selvivik.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DataDifferencesView.xaml
    /// </summary>
    public partial class DataDifferencesView : UserControl
    {
        /// <summary>
        /// Created in each constructor and also set as the DataContext, so the XAML bindings and
        /// the code here work on one instance.
        /// </summary>
        DataDifferencesViewModel _viewModel;
        private string onlyInFirstHeader = string.Empty;
        private string onlyInSecondHeader = string.Empty;
       
        public DataDifferencesView()
        {
            InitializeComponent();
            this._viewModel = new DataDifferencesViewModel();
            this.DataContext = this._viewModel;
        }

        public DataDifferencesView(string onlyInFirstHeader, string onlyInSecondHeader)
        {
            InitializeComponent();
            this._viewModel = new DataDifferencesViewModel();
            this.DataContext = this._viewModel;
        }

        /// <summary>
        /// Loads the results and total count into the view model before attaching the grid
        /// handlers; colorCode is only passed on and does not decide here whether the handlers are
        /// attached.
        /// </summary>
        public void SetDataBindings(CompareResults Result, bool colorCode,int totalcount)
        {
            if (this._viewModel != null)
            {
                _viewModel.SetDataSource(Result, colorCode,totalcount);
                diffGrid_UnMatchedData.CellLoaded += diffGrid_UnMatchedData_CellLoaded;
                diffGrid_MatchedData.CellLoaded += diffGrid_MatchedData_CellLoaded;
            }
        }

        /// <summary>
        /// Same sequence as the CompareResults overload, for a ready DataTable and without a total
        /// count.
        /// </summary>
        public void SetDataBindings(DataTable diff_table, bool colorCode)
        {
            if (this._viewModel != null)
            {
                _viewModel.SetDataSource(diff_table,colorCode);
                diffGrid_UnMatchedData.CellLoaded += diffGrid_UnMatchedData_CellLoaded;
                diffGrid_MatchedData.CellLoaded += diffGrid_MatchedData_CellLoaded;

            }
        }

        private void diffGrid_UnMatchedData_CellLoaded(object sender, CellEventArgs cellarg)
        {
            // Runs on every cell load; the Count check skips hiding while the grid has no columns
            // yet, and the column is then looked up by its name.
            if(this.diffGrid_UnMatchedData.Columns.Count > 0)
            {
                this.diffGrid_UnMatchedData.Columns["Comparison_Result"].IsVisible = false;
            }
            // Only TextBlock content is checked, and it colors the whole cell: text containing
            // "Outcome : Fail" goes red, and any other text is set back to black, so a cell that
            // was red keeps no stale color once its text no longer fails.
            if (cellarg != null && cellarg.Cell != null)
            {
                if (cellarg.Cell.Content != null && cellarg.Cell.Content is TextBlock)
                {
                    String outcome = ((TextBlock)(cellarg.Cell.Content)).Text;
                    if (!String.IsNullOrEmpty(outcome) && outcome.Contains("Outcome : Fail"))
                    {
                        cellarg.Cell.Foreground = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                       cellarg.Cell.Foreground = new SolidColorBrush(Colors.Black);
                    }
                }
            }
        }

        private void diffGrid_MatchedData_CellLoaded(object sender, CellEventArgs cellarg)
        {
            // The matched grid only hides the column; its cells keep their default color.
            if (this.diffGrid_MatchedData.Columns.Count > 0)
            {
                this.diffGrid_MatchedData.Columns["Comparison_Result"].IsVisible = false;
            }
        }

        private void diffGrid_UnMatchedData_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            // Only the Place action, when a column is dropped in to form a group, is checked.
            if (e.Action == GroupingEventAction.Place)
            {

                ColumnGroupDescriptor columnDescriptor = e.GroupDescriptor as ColumnGroupDescriptor;
                GridViewDataColumn currentColumn = columnDescriptor?.Column as GridViewDataColumn;
                // A DataTable column binding path is bracketed, so the Comparison_Result column
                // yields "[Comparison_Result]"; a null descriptor or a column that is not a data
                // column gives null and the grouping goes ahead.
                var firstmsg = currentColumn?.DataMemberBinding.Path.Path.ToString();
                if (firstmsg == "[Comparison_Result]")
                {
                    // Cancelling keeps the group from being placed; the alert is queued through
                    // the application dispatcher, with its text fetched by message code and the
                    // main window as owner.
                    e.Cancel = true;
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                }
            }
        }
    }
}
