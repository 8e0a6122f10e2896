/*
 * Hosts a Power BI filter editor dialog whose state lives in a PBIFilterViewModel_All1 that the
 * main constructor sets as DataContext. The IsReadOnly and TestCase properties and the query
 * methods all reach that view model by casting DataContext, so they only work after a constructor
 * has assigned it. Save asks for confirmation, calls the view model's SaveAction, then sets
 * DialogResult to true and closes. Cancel asks for confirmation and closes without saving. In
 * read-only mode both buttons close at once. Callers read the outcome afterwards through
 * IsFilterDataChanged, GetFiltersCollection and GetTableListCollection.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
using Selvivik.Common.Controls;
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;


namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PBIFilterWindow_All.xaml
    /// </summary>
    public partial class PBIFilterWindow_All : RadWindow
    {

        ObservableCollection<PowerBIFilter> _model;


        public PBIFilterWindow_All()
        {
            InitializeComponent();
        }

        public PBIFilterWindow_All(Collection<PowerBIFilter> filters, BIModel biConnection, PBITestCaseBase testCase)
        {
            InitializeComponent();
            // Makes the main window the owner so the dialog stays tied to it.
            this.Owner = Application.Current.MainWindow;
            // The test case goes to the view model here and again through the TestCase setter
            // below, which writes the same view model property.
            PBIFilterViewModel_All1 materialsManagerVM = new PBIFilterViewModel_All1(filters, testCase);
            materialsManagerVM.BIConnection = biConnection;
            this.DataContext = materialsManagerVM;
            this.TestCase = testCase;




        }
        /// <summary>
        /// Only stores the collection; no view model is built and DataContext stays unset, so the
        /// query methods return null or false.
        /// </summary>
        public PBIFilterWindow_All(ObservableCollection<PowerBIFilter> _model)
        {
            this._model = _model;
        }

        public bool IsReadOnly
        {
            get
            {
                // Requires DataContext to be a PBIFilterViewModel_All1; otherwise the cast gives
                // null and reading ReadOnly throws.
                PBIFilterViewModel_All1 vm = this.DataContext as PBIFilterViewModel_All1;
                return vm.ReadOnly;
            }

            set
            {

                PBIFilterViewModel_All1 vm = this.DataContext as PBIFilterViewModel_All1;

                // Only switching to read-only changes the header; setting false leaves the current
                // header as it is.
                if (value)
                    this.Header = "Power BI Filter Viewer";

                vm.ReadOnly = value;
            }


        }

        public PBITestCaseBase TestCase
        {
            get
            {
                PBIFilterViewModel_All1 vm = this.DataContext as PBIFilterViewModel_All1;
                return vm.TestCase;
            }

            set
            {

                PBIFilterViewModel_All1 vm = this.DataContext as PBIFilterViewModel_All1;
                vm.TestCase = value;
            }
        }


        private void btnCancelFilterChanges_Click(object sender, RoutedEventArgs e)
        {

            if (IsReadOnly)
            {
                this.Close();
                return;
            }

            // Read-only windows skip this prompt because there are no edits to lose; declining
            // keeps the window open.
            bool confirmed = RadWindowConfirmation.Confirm(String.Format("Do you want to discard all the filter(s) changes ?", System.Environment.NewLine));

            if (!confirmed)
                return;


            this.Close();
        }

        public bool IsFilterDataChanged()
        {
            PBIFilterViewModel_All1 viewModel = this.DataContext as PBIFilterViewModel_All1;
            if (viewModel != null)
                return viewModel.IsFilterDataChanged;

            return false;
        }


        private void btnSaveFilterChanges_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                if (IsReadOnly)
                {
                    this.Close();
                    return;
                }

                bool confirmed = RadWindowConfirmation.Confirm(String.Format("Do you want to save all the changes to the filter(s) ?", System.Environment.NewLine));

                if (!confirmed)
                    return;

                PBIFilterViewModel_All1 vm = this.DataContext as PBIFilterViewModel_All1;
                // The edits are written through the view model before DialogResult is set, so a
                // caller that sees true knows SaveAction ran without throwing.
                vm.SaveAction();
                var validInput = true;
                if (validInput)
                {
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    RadWindow.Alert(new DialogParameters()
                    {

                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = "Input Validation failed. Please check the filter values.".ToString()
                        },

                        Header = "Alert",
                        Owner = Application.Current.MainWindow,

                    });
                }

            }
            catch (Exception ex)
            {
                // Any exception from the prompt or SaveAction is logged and swallowed, leaving the
                // window open with DialogResult unset.
                Logger4Net.WriteException(ex);
            }




        }

        public ObservableCollection<PowerBIFilter> GetFiltersCollection()
        {
            PBIFilterViewModel_All1 viewModel = this.DataContext as PBIFilterViewModel_All1;
            if (viewModel != null)
                return viewModel.FiltersCollection;
            return null;
        }

        public ObservableCollection<DataSetTables> GetTableListCollection()
        {
            PBIFilterViewModel_All1 viewModel = this.DataContext as PBIFilterViewModel_All1;
            // Also needs the view model's TestCase to be non-null, since its FilterTableList is
            // read directly.
            if (viewModel != null)
                return viewModel.TestCase.FilterTableList;
            return null;
        }



    }
}
