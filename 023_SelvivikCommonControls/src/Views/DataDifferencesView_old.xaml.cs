/*
 * Older form of the data differences view: it shows the same view model's comparison data, writes
 * two connection names into four labels and colors status text in the unmatched grid. Unlike the
 * newer view, it attaches the CellLoaded handler only when the caller asks for color coding, and
 * it does so before the data reaches the view model. Two buttons export either the unmatched grid
 * or the other grid to CSV through the view model.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DataDifferencesView_old.xaml
    /// </summary>
    public partial class DataDifferencesViewOld : UserControl
    {
        DataDifferencesViewModel _viewModel;
        public DataDifferencesViewOld(string conOne_Name, string conTwo_Name)
        {
            InitializeComponent();
            this._viewModel = new DataDifferencesViewModel();
            this.DataContext = this._viewModel;
            // The first name fills both txt_BMDSLabel and txt_BMLabel, and the second name fills
            // txt_RSLabel and txt_RSDSLabel.
            this.txt_BMDSLabel.Text = conOne_Name;
            this.txt_BMLabel.Text = conOne_Name;
            this.txt_RSLabel.Text = conTwo_Name;
            this.txt_RSDSLabel.Text = conTwo_Name;
        }
        /// <summary>
        /// Colors the TextBlock, not the cell, and compares the whole text ignoring case:
        /// "different" turns red, "same" turns green, and "Only In Benchmark" or "Only In Target"
        /// turns blue. Any other text keeps whatever color it already had.
        /// </summary>
        private void diffGrid_UnMatchedData_CellLoaded(object sender, CellEventArgs cellarg)
        {
            if (cellarg != null && cellarg.Cell != null)
            {
                if (cellarg.Cell.Content != null && cellarg.Cell.Content is TextBlock)
                {
                    String cellText = ((TextBlock)(cellarg.Cell.Content)).Text;
                    if (!String.IsNullOrEmpty(cellText) && cellText.Equals("Different", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ((TextBlock)(cellarg.Cell.Content)).Foreground = new SolidColorBrush(Colors.Red);
                    }
                    else if (!String.IsNullOrEmpty(cellText) && cellText.Equals("Same", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ((TextBlock)(cellarg.Cell.Content)).Foreground = new SolidColorBrush(Colors.Green);
                    }
                    else if (!String.IsNullOrEmpty(cellText) && cellText.Equals("Only In Benchmark", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ((TextBlock)(cellarg.Cell.Content)).Foreground = new SolidColorBrush(Colors.Blue);
                    }
                    else if (!String.IsNullOrEmpty(cellText) && cellText.Equals("Only In Target", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ((TextBlock)(cellarg.Cell.Content)).Foreground = new SolidColorBrush(Colors.Blue);
                    }
                }


            }
        }

        public void SetDataBindings(CompareResults Result, bool colorCode,int totalcount)
        {
            // Subscribing before SetDataSource means cells loaded from the new data are already
            // colored; when colorCode is false, this method adds no handler.
            if (colorCode)
            {
                diffGrid_UnMatchedData.CellLoaded += new EventHandler<CellEventArgs>(diffGrid_UnMatchedData_CellLoaded);
            }
            if (this._viewModel != null)
            {
                _viewModel.SetDataSource(Result, colorCode,totalcount);
            }
        }

        /// <summary>
        /// Same order as the CompareResults overload, for a ready DataTable and without a total
        /// count.
        /// </summary>
        public void SetDataBindings(DataTable diff_table, bool colorCode)
        {
            if (colorCode)
            {
                diffGrid_UnMatchedData.CellLoaded += new EventHandler<CellEventArgs>(diffGrid_UnMatchedData_CellLoaded);
            }
            if (this._viewModel != null)
            {
                _viewModel.SetDataSource(diff_table,colorCode);
            }
        }

        /// <summary>
        /// Both export handlers pass the ".csv" extension and the grid to export; the view model
        /// does the writing.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel != null)
            {
                _viewModel.ExportData(".csv", this.diffGrid_UnMatchedData);
            }
        }

        private void RadButton1_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel != null)
            {
                _viewModel.ExportData(".csv", this.diffGrid);
            }
        }
    }
}
