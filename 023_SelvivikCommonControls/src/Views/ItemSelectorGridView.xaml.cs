/*
 * A Telerik dialog that lists DataRecord rows under the given column headers and lets the user
 * tick the rows to keep. Each constructor checks its inputs, then builds an
 * ItemSelectorGridViewModel and sets it as DataContext, which the XAML bindings and the click
 * handlers read. Only the two-argument constructor retitles the window, based on the first record.
 * A header check box ticks or clears every record. Done closes with DialogResult true only when at
 * least one record is selected. Cancel closes with false.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for ItemSelectorGridView.xaml
    /// </summary>
    public partial class ItemSelectorGridView : RadWindow
    {
        #region Private Variables
        /// <summary>
        /// Assigned only in the constructors and exposed read-only through ViewModel, so the ticked
        /// records can still be read after the window closes.
        /// </summary>
        private ItemSelectorGridViewModel _viewModel;
        #endregion
        #region Public Properties


        // ViewModel as a property
        public ItemSelectorGridViewModel ViewModel
        {
            get { return _viewModel; }
        }
        #endregion

        #region Constructors

        public ItemSelectorGridView(List<String> ColumnHeaders, List<DataRecord> Data)
        {
            // The XAML is loaded before the argument checks, so a bad call throws only after the
            // controls exist.
            InitializeComponent();
            if(ColumnHeaders == null || Data == null)
            {
                throw new ArgumentNullException("Input Parameters cannot be null.");
            }
            // Both lists must hold at least one entry, so the grid always has a column and a row.
            if(ColumnHeaders.Count == 0 || Data.Count == 0)
            {
                throw new ArgumentException("Input Parameters must have a minimum of one record(s).");
            }
            // The title is set from the raw list before the view model exists, because Header
            // belongs to the window and not to the bound data.
            SetHeaderText(Data);


            _viewModel = new ItemSelectorGridViewModel(ColumnHeaders, Data);
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Only the first record is inspected, and both property names are matched exactly. A
        /// record without "Software Type" leaves the XAML title unchanged.
        /// </summary>
        private void SetHeaderText(List<DataRecord> Data)
        {
            if (Data != null && Data.Count > 0)
            {
                DataRecord firstRecord = Data.FirstOrDefault();
                Property Type = firstRecord.Properties.Where(p => p.Name == "Type").FirstOrDefault();
                Property Software_Type = firstRecord.Properties.Where(p => p.Name == "Software Type").FirstOrDefault();
                if (Software_Type != null)
                {
                    // Upper-casing makes the match case-insensitive. For example, "Tableau"
                    // becomes "TABLEAU" and takes the Tableau branch.
                    string softwareType = Software_Type.Value.ToString().ToUpper();
                    switch (softwareType)
                    {
                        // These listed types and any unlisted type fall through to break and keep
                        // the default title.
                        case "OBIEE":
                        case "BUSINESS_OBJECTS":
                        case "COGNOS":
                        case "BI_PUBLISHER":
                        case "MICROSTRATEGY":

                            break;
                        case "TABLEAU":
                            // With Software Type "tableau" and Type "TableauView", the title
                            // becomes "Select Views". A Tableau record with any other Type, or
                            // with no Type property, keeps the default.
                            if (Type != null)
                            {
                                if (Type.Value.ToString().ToUpper() == "TABLEAUVIEW")
                                {
                                    this.Header = "Select Views";
                                }
                                else if (Type.Value.ToString().ToUpper() == "REPORT")
                                {
                                    this.Header = "Select Worksheets";
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

            }
        }

        /// <summary>
        /// This variant does not call SetHeaderText, so the title always stays as the XAML sets it.
        /// The flag is passed through to the view model unchanged.
        /// </summary>
        public ItemSelectorGridView(List<String> ColumnHeaders, List<DataRecord> Data, Boolean is_dataCompare)
        {
            InitializeComponent();
            if (ColumnHeaders == null || Data == null)
            {
                throw new ArgumentNullException("Input Parameters cannot be null.");
            }
            if (ColumnHeaders.Count == 0 || Data.Count == 0)
            {
                throw new ArgumentException("Input Parameters must have a minimum of one record(s).");
            }


            _viewModel = new ItemSelectorGridViewModel(ColumnHeaders, Data,is_dataCompare);
            this.DataContext = _viewModel;
        }
        #endregion

        /// <summary>
        /// The view model is read back from DataContext. Every record's Selected flag is set to
        /// match the header check box, so one click selects or clears the whole list.
        /// </summary>
        private void CheckBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ItemSelectorGridViewModel viewModel = (ItemSelectorGridViewModel)this.DataContext;
            if (viewModel != null)
            {
                if ((bool)((System.Windows.Controls.CheckBox)sender).IsChecked)
                {
                    foreach (DataRecord record in viewModel.DataRecordCollection)
                    {
                        record.Selected = true;
                    }
                }
                else
                {
                    foreach (DataRecord record in viewModel.DataRecordCollection)
                    {
                        record.Selected = false;
                    }
                }
            }
        }

        private void btnDone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With zero ticked records, an alert owned by the main window shows a message looked
            // up by code, and the method returns, leaving the dialog open.
            if(this.ViewModel.DataRecordCollection.Where(r => r.Selected == true).Count() == 0)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new System.Windows.Controls.TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                    },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                }) ;
                return;
            }
            e.Handled = true;
            // Setting DialogResult to true before Close tells the caller that the selection was
            // confirmed.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cancel does not reset any Selected flags. The caller has to rely on the false
            // DialogResult to ignore them.
            e.Handled = false;
            DialogResult = false;
            Close();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
