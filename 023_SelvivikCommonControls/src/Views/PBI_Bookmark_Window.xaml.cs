/*
 * Shows a report's Power BI bookmarks in a grid, with the report name in a label and the
 * application's main window as owner. The save-filter button sets the public selectedBookmark
 * field to the first bookmark flagged Is_Selected and then closes the window, and the field can
 * still be read after the window closes. If no bookmark is flagged, the field keeps its earlier
 * value. Another handler asks for confirmation and then calls SaveAction on a PBIFilterViewModel
 * taken from DataContext.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Telerik.Windows.Controls;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using Selvivik.Common;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PBI_Bookmark_Window.xaml
    /// </summary>
    public partial class PBI_Bookmark_Window : Window
    {
        PBIBookmarkCollection pBIBookmarkCollection;
        /// <summary>
        /// Starting with a new instance means the field is not null even when the user closes
        /// without a selection.
        /// </summary>
        public Bookmark_Powerbi selectedBookmark = new Bookmark_Powerbi();
        public PBI_Bookmark_Window()
        {
            InitializeComponent();
        }

        public PBI_Bookmark_Window(PBIBookmarkCollection pBIBookmarkCollection, string ReportName)
        {
            InitializeComponent();
            this.pBIBookmarkCollection = pBIBookmarkCollection;
            // btnSaveFilter_Click reads the selection back from ItemsSource, so this collection is
            // the one it scans for Is_Selected flags.
            this.RadGridView1.ItemsSource = pBIBookmarkCollection;
            lbl_Benchmark_Report.Text = ReportName;
            // Setting Owner ties the dialog to the main window instead of leaving it as an
            // independent top-level window.
            this.Owner = Application.Current.MainWindow;
        }



        private void btnCancelFilterChanges_Click(object sender, RoutedEventArgs e)
        {


            var result = Selvivik.Common.Controls.RadWindowConfirmation.Confirm(String.Format("Do you want to discard all the filter(s) changes ?", Environment.NewLine));

        }

        private void btnSaveFilterChanges_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                var result = Selvivik.Common.Controls.RadWindowConfirmation.Confirm(String.Format("Do you want to save all the changes to the filter(s) ?", Environment.NewLine));

                if (result)
                {

                    PBIFilterViewModel pBIFilterViewModel = this.DataContext as PBIFilterViewModel;
                    // Because of the as-cast, a DataContext that is not a PBIFilterViewModel makes
                    // this call throw, and the catch below logs the exception.
                    pBIFilterViewModel.SaveAction();

                    bool successfulValidation = true;

                    if (!successfulValidation)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ("Input Validation failed. Please check the filter values.").ToString(),
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,

                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Logging.Logger4Net.WriteException(ex);
            }

        }

        private void RadRadioButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void RadRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void btnSaveFilter_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                var selectedItems = RadGridView1.ItemsSource as PBIBookmarkCollection;
                // For flags [false, true, true], the count is 2 and FirstOrDefault returns the
                // second bookmark. If no flags are set, the assignment is skipped.
                if (selectedItems.Where(p => p.Is_Selected == true).Count() > 0)
                {
                    selectedBookmark = selectedItems.Where(p => p.Is_Selected == true).FirstOrDefault();
                }
                // Close is reached only after the selection step, so an exception such as a
                // non-PBIBookmarkCollection ItemsSource is swallowed by the empty catch and the
                // window stays open.
                this.Close();
            }
            catch (Exception)
            {

            }
        }
    }
}
