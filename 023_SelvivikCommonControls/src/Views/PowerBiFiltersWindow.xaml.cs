/*
 * Embeds a Power BI filter editor whose data and edit rules live in a PBIFilterViewModel assigned
 * as DataContext. Given a filter collection and a BI connection, it shows the Benchmark area. The
 * other constructors show ViewDiffGrid instead and hide Benchmark; one of them takes basic,
 * advanced, top-N, relative-date and relative-time filter sets separately. Grid row edits,
 * check-all boxes and the Save button are forwarded to view model methods, and each edit is tagged
 * "Edit" or "New" and paired with its previous value. It never closes itself; hosts read results
 * through IsFilterDataChanged, IsTableListChanged and GetFiltersCollection.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
using Selvivik.Common.Controls;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PBIFilterWindow.xaml
    /// </summary>
    public partial class PowerBiFiltersWindow : UserControl
    {

        ObservableCollection<PowerBIFilter> _model;
        ObservableCollection<PowerBIFilter> Basic_Filters;
        ObservableCollection<PowerBIFilter> Advanced_Filters;

        public PowerBiFiltersWindow()
        {
            InitializeComponent();
        }

       
        public PowerBiFiltersWindow(Collection<PowerBIFilter> filters,BIModel biConnection)
        {
           
            InitializeComponent();
            // The Benchmark area is shown and ViewDiffGrid hidden here; the other two constructors
            // do the reverse.
            ViewDiffGrid.Visibility = System.Windows.Visibility.Hidden;
            Benchmark.Visibility = System.Windows.Visibility.Visible;
            PBIFilterViewModel materialsManagerVM = new PBIFilterViewModel(filters);
            // The connection is given only in this constructor; the other constructors leave
            // BIConnection unset.
            materialsManagerVM.BIConnection = biConnection;
            this.DataContext = materialsManagerVM;

        }
        /// <summary>
        /// No view model is built here, so the query methods below return null or false unless
        /// DataContext is assigned elsewhere.
        /// </summary>
        public PowerBiFiltersWindow(ObservableCollection<PowerBIFilter> _model)
        {
            InitializeComponent();
              this._model = _model;
            ViewDiffGrid.Visibility = System.Windows.Visibility.Visible;
            Benchmark.Visibility = System.Windows.Visibility.Hidden;
           

        }

        public PowerBiFiltersWindow(ObservableCollection<PowerBIFilter> Basic_Filters, ObservableCollection<PowerBIFilter> Advanced_Filters,ObservableCollection<PowerBIFilter> TOPN_Filters, ObservableCollection<PowerBIFilter> RELATIVEDATE_Filters, ObservableCollection<PowerBIFilter> RELATIVETIME_Filters)
        {

            InitializeComponent();
            ViewDiffGrid.Visibility = System.Windows.Visibility.Visible;
            Benchmark.Visibility = System.Windows.Visibility.Hidden;
            // Each filter kind arrives as its own collection and is passed unchanged to the view
            // model in the same order.
            PBIFilterViewModel materialsManagerVM = new PBIFilterViewModel(Basic_Filters, Advanced_Filters,TOPN_Filters, RELATIVEDATE_Filters, RELATIVETIME_Filters);
            this.DataContext = materialsManagerVM;

        }


        private void BasicFilterValueGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            // Cancelled edits leave the view model untouched.
            if (e.EditAction == GridViewEditAction.Cancel)
                return;

            // A committed row with null text is dropped from RadGridView1 and the edit cancelled,
            // so empty values never reach the view model; the row data must be a StringWrapper or
            // this line throws.
            if ((e.NewData as StringWrapper).Text == null)
            {
                RadGridView1.Items.Remove(e.NewData);
                RadGridView1.CancelEdit();
                return;
            }


            PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;

            if (e.EditOperationType == GridViewEditOperationType.Edit)

            {

                // OldValues holds the row's pre-edit field values keyed by property name; a row
                // that had no text before cannot be treated as an edit, so it is cancelled.
                Dictionary<string, object> dic = (e.OldValues as IDictionary<string, object>) as Dictionary<string, object>;
                if (dic["Text"] == null)
                {
                    RadGridView1.CancelEdit();
                    return;
                }

                // The previous text is wrapped in its own StringWrapper. For example, changing
                // North to South calls AddorEditValueMethod with the South item, "Edit" and a
                // wrapper holding North.
                StringWrapper LastItem = new StringWrapper();
                LastItem.Text = dic["Text"].ToString();
                vm.AddorEditValueMethod(e.NewData as StringWrapper, e.EditOperationType.ToString(), LastItem);
            }
            else if (e.EditOperationType == GridViewEditOperationType.New)
            {
                // New rows have no previous value, so an empty StringWrapper is passed in its
                // place.
                vm.AddorEditValueMethod(e.NewData as StringWrapper, e.EditOperationType.ToString(), new StringWrapper());


            }
        }

        private void AdvancedFilterConditionGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.EditAction == GridViewEditAction.Cancel)
                return;
        }

        public bool IsReadOnly {
            get {
                // Like the other forwarding properties, this requires a PBIFilterViewModel in
                // DataContext; otherwise the cast gives null and the access throws.
                PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
                return vm.ReadOnly;
            }

            set {

                PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
                vm.ReadOnly = value;

            }


        }


        public PBITestCaseBase TestCase
        {
            get
            {
                PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
                return vm.TestCase;
            }

            set
            {

                PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
                vm.TestCase = value;
            }
        }

        public TestPlan Testplan
        {
            get
            {
                PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
                return vm.Testplan;
            }

            set
            {

                PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
                vm.Testplan = value;
            }
        }

        private void btnCancelFilterChanges_Click(object sender, RoutedEventArgs e)
        {

            // Read-only mode has no edits to discard, so no prompt is shown.
            if (IsReadOnly)
                return;

            bool confirmed = RadWindowConfirmation.Confirm(String.Format("Do you want to discard all the filter(s) changes ?", System.Environment.NewLine));

            if (!confirmed)
                return;

            
        }

        public ObservableCollection<PowerBIFilter> GetFiltersCollection()
        {
            PBIFilterViewModel viewModel = this.DataContext as PBIFilterViewModel;
            if (viewModel != null)
                return viewModel.FiltersCollection;
            return null;
        }

        public bool IsFilterDataChanged()
        {
            PBIFilterViewModel viewModel = this.DataContext as PBIFilterViewModel;
            if (viewModel != null)
                return viewModel.IsFilterDataChanged;

            return false;
        }

        public bool IsTableListChanged()
        {
            PBIFilterViewModel viewModel = this.DataContext as PBIFilterViewModel;
            if (viewModel != null)
                return viewModel.IsTableListChanged;

            return false;
        }



        private void btnAddNewvalue_Click(object sender, RoutedEventArgs e)
        {

        }

        private void AdvanceFilterValueGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.EditAction == GridViewEditAction.Cancel)
                return;

            conditions condition = e.NewData as conditions;
            PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
            if (e.EditOperationType == GridViewEditOperationType.Edit)
            {
                conditions fValue = (e.OldValues as IDictionary<string, object>) as conditions;
                // Edits pass the old row values and new rows pass an empty conditions object, each
                // with the operation name taken from the enum.
                vm.AddorEditConditionMethod(condition, e.EditOperationType.ToString(), fValue);

            }else if (e.EditOperationType == GridViewEditOperationType.New)
            {
                vm.AddorEditConditionMethod(condition, e.EditOperationType.ToString(), new conditions());

            }
            
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
            // Forwards the box's actual state rather than a fixed true; the cast to bool throws if
            // IsChecked is null, meaning indeterminate.
            vm.CheckAllFilters((bool)((CheckBox)sender).IsChecked, PowerBIFilterType.BASIC);
        }
        private void AdvCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
            // Same as the basic check-all, but applied to advanced filters.
            vm.CheckAllFilters((bool)((CheckBox)sender).IsChecked, PowerBIFilterType.ADVANCED);
        }

        private void btnSaveFilterChanges_Click(object sender, RoutedEventArgs e)
        {
           

            try
            {
                // Read-only mode returns silently, without a prompt or message.
                if (IsReadOnly)
                    return;

                bool confirmed = RadWindowConfirmation.Confirm(String.Format("Do you want to save all the changes to the filter(s) ?", System.Environment.NewLine));

                if (!confirmed)
                    return;

                PBIFilterViewModel vm = this.DataContext as PBIFilterViewModel;
                // After SaveAction the control stays in place; the host decides what to do next
                // using IsFilterDataChanged or GetFiltersCollection.
                vm.SaveAction();
                var validInput = true;
                if (!validInput)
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
                // Exceptions from the prompt or SaveAction are logged and swallowed, so the host
                // is not told that saving failed.
                Logger4Net.WriteException(ex);
            }




        }

        
    }
}
