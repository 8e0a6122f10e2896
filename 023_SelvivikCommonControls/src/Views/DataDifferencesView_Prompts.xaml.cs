/*
 * Shows prompt data differences in an unmatched grid and a matched grid, backed by a
 * DataDifferencesViewModel that either constructor creates and sets as DataContext. A caller
 * passes compare results or a difference table through SetDataBindings, which hands the data to
 * the view model and then hooks the grids' CellLoaded handlers. Those handlers hide the
 * Comparison_Result and Prompt_PageName columns, and in the unmatched grid they color failed cells
 * red. Grouping the unmatched grid by Comparison_Result is cancelled with an alert.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;

using Selvivik.CommonControls.ViewModel;
using Telerik.Windows.Controls;
using Selvivik.Common;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DataDifferencesView_Prompts.xaml
    /// </summary>
    public partial class DataDifferencesView_Prompts : UserControl
    {
        /// <summary>
        /// Both constructors create this view model, so the null checks in SetDataBindings pass
        /// after construction.
        /// </summary>
        private DataDifferencesViewModel _viewModel;
        string p1 = string.Empty;
        string p2 = string.Empty;
        public DataDifferencesView_Prompts()
        {
            InitializeComponent();

            _viewModel = new DataDifferencesViewModel();
            this.DataContext = _viewModel;
        }
        public DataDifferencesView_Prompts(string p1, string p2)
        {
            InitializeComponent();

            _viewModel = new DataDifferencesViewModel();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Passes the results, the color flag and the total count to the view model, then
        /// subscribes the cell handlers. Each call adds one more subscription, so after two calls
        /// each handler runs twice for every loaded cell.
        /// </summary>
        public void SetDataBindings(Selvivik.Data.CompareResults Result, bool colorCode,int totalcount)
        {
            if (_viewModel != null)
            {
                _viewModel.SetDataSource(Result, colorCode,totalcount);

                diffGrid_UnMatchedData.CellLoaded += diffGrid_UnMatchedData_CellLoaded;
                diffGrid_MatchedData.CellLoaded += diffGrid_MatchedData_CellLoaded;
            }
        }


        /// <summary>
        /// Overload that takes a ready DataTable. It hooks the same handlers as the other overload,
        /// with the same effect when called more than once.
        /// </summary>
        public void SetDataBindings(System.Data.DataTable diff_table, bool colorCode)
        {
            if (_viewModel != null)
            {
                _viewModel.SetDataSource(diff_table, colorCode);

                diffGrid_UnMatchedData.CellLoaded += diffGrid_UnMatchedData_CellLoaded;
                diffGrid_MatchedData.CellLoaded += diffGrid_MatchedData_CellLoaded;
            }
        }

        /// <summary>
        /// Hides the helper columns each time a cell loads. The cell is red when its TextBlock text
        /// contains "Outcome : Fail" (case matters) and black otherwise, so a reloaded cell doesn't
        /// keep red from an earlier value.
        /// </summary>
        private void diffGrid_UnMatchedData_CellLoaded(object sender, CellEventArgs cellarg)
        {
            if (diffGrid_UnMatchedData.Columns.Count > 0)
            {//Make Comparison result column not visible as it was added for filtering purpose.
                diffGrid_UnMatchedData.Columns["Comparison_Result"].IsVisible = false;
                diffGrid_UnMatchedData.Columns["Prompt_PageName"].IsVisible = false;
            }
            if (cellarg != null && cellarg.Cell != null && cellarg.Cell.Content != null)
            {
                if (cellarg.Cell.Content is TextBlock)
                {
                    string value = ((TextBlock)cellarg.Cell.Content).Text;
                    if (!String.IsNullOrEmpty(value) && value.Contains("Outcome : Fail"))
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
        /// <summary>
        /// This handler only hides the helper columns; matched rows get no coloring.
        /// </summary>
        private void diffGrid_MatchedData_CellLoaded(object sender, CellEventArgs cellarg)
        {
            if (diffGrid_MatchedData.Columns.Count > 0)
            {//Make Comparison result column not visible as it was added for filtering purpose.
                diffGrid_MatchedData.Columns["Comparison_Result"].IsVisible = false;
                diffGrid_MatchedData.Columns["Prompt_PageName"].IsVisible = false;
            }         
        }
        /// <summary>
        /// When a group is being placed and its column is bound to the indexer path
        /// "[Comparison_Result]", the grouping is cancelled. An alert is then dispatched, showing
        /// the shared error message looked up by its code, wrapped at 350 pixels wide. Grouping by
        /// any other column goes ahead.
        /// </summary>
        private void diffGrid_UnMatchedData_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            if (e.Action == GroupingEventAction.Place)
            {
                if (((e.GroupDescriptor as ColumnGroupDescriptor).Column as GridViewDataColumn).DataMemberBinding.Path.Path.ToString() == "[Comparison_Result]")
                {
                    e.Cancel = true;
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {

                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = (Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335")).ToString()
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });

                }
                
            }

        }
    }
}
