/*
 * Lets the user edit Power BI filter values and conditions in grids, with the editing state kept
 * in a PBIFilterViewModel held in DataContext. Each constructor picks a layout: the benchmark form
 * shows the Benchmark panel, and the collection forms show ViewDiffGrid. Row-edit events send the
 * new row, the edit operation type as a string and the prior row to the view model's AddorEdit
 * methods. Members that read the view model need one bound first, either by a constructor that
 * builds it or through DataSource and InitializeViewSource. GetFiltersCollection and
 * IsFilterDataChanged fall back to null and false when no view model is bound.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.ViewModel;
using System;
using System.Windows;
using Selvivik.Entities;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls.GridView;
using System.Collections.Generic;
using System.ComponentModel;

namespace Selvivik.CommonControls.Views
{
    public partial class FilterControl_All : UserControl, Selvivik.Entities.IView
    {
        public FilterControl_All()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Benchmark layout: the view model wraps the given filters and also carries the BI
        /// connection.
        /// </summary>
        public FilterControl_All(System.Collections.ObjectModel.Collection<Selvivik.Entities.PowerBIFilter> filters, Selvivik.Entities.BIModel biConnection)
        {
            InitializeComponent();
            this.ViewDiffGrid.Visibility = Visibility.Collapsed;
            this.Benchmark.Visibility = Visibility.Visible; 

            Selvivik.CommonControls.ViewModel.PBIFilterViewModel viewModel = new Selvivik.CommonControls.ViewModel.PBIFilterViewModel(filters);
            viewModel.BIConnection = biConnection;
            this.DataContext = viewModel;
        }
        /// <summary>
        /// Passes straight through to the view model, with no null guard, so a PBIFilterViewModel
        /// must already be bound.
        /// </summary>
        public Selvivik.CommonControls.Model.PowerBI.PBITestCaseBase TestCase
        {
            get
            {
                PBIFilterViewModel tcvm = this.DataContext as PBIFilterViewModel;
                return tcvm.TestCase;
            }
            set
            {
                PBIFilterViewModel tcvm = this.DataContext as PBIFilterViewModel;
                tcvm.TestCase = value;
            }
        }
        /// <summary>
        /// Diff layout that keeps the collection in _model and leaves DataContext unset, so
        /// view-model members depend on a later DataSource assignment.
        /// </summary>
        public FilterControl_All(ObservableCollection<PowerBIFilter> _model)
        {
            InitializeComponent();
            this._model = _model;
            this.ViewDiffGrid.Visibility = Visibility.Visible;
            this.Benchmark.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Diff layout in which each filter kind arrives as its own collection, and all five are
        /// handed to one view model.
        /// </summary>
        public FilterControl_All(ObservableCollection<PowerBIFilter> Basic_Filters, ObservableCollection<PowerBIFilter> Advanced_Filters, ObservableCollection<PowerBIFilter> TOPN_Filters, ObservableCollection<PowerBIFilter> RelativeDate_Filters, ObservableCollection<PowerBIFilter> RelativeTime_Filters)
        {
            InitializeComponent();
            this.ViewDiffGrid.Visibility = Visibility.Visible;
            this.Benchmark.Visibility = Visibility.Collapsed;
            Selvivik.CommonControls.ViewModel.PBIFilterViewModel viewModel = new Selvivik.CommonControls.ViewModel.PBIFilterViewModel(Basic_Filters, Advanced_Filters, TOPN_Filters, RelativeDate_Filters, RelativeTime_Filters);

            this.DataContext = viewModel;
        }

        ObservableCollection<PowerBIFilter> _model;
        ObservableCollection<PowerBIFilter> Basic_Filters;
        ObservableCollection<PowerBIFilter> Advanced_Filters;
        private void BasicFilterValueGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            // A cancelled edit returns before anything reaches the view model.
            if (e.EditAction == GridViewEditAction.Cancel)
                return;

            // A committed row whose Text is still null is taken out of the grid, so no empty value
            // is passed on.
            if ((e.NewData as StringWrapper).Text == null)
            {
                RadGridView1.Items.Remove(e.NewData);
                RadGridView1.CancelEdit();
                return;
            }
            var viewModel = this.DataContext as PBIFilterViewModel;
            if (e.EditOperationType == GridViewEditOperationType.Edit)
            {
                // OldValues maps property names to pre-edit values, and the "Text" entry is
                // rebuilt as the prior value. For example, editing "A" to "B" calls
                // AddorEditValueMethod with "B", "Edit" and a wrapper holding "A".
                Dictionary<string, object> dictNewOne = e.OldValues as Dictionary<string, object>;

                // With no prior text there is nothing to replace, so the edit is abandoned.
                if (dictNewOne["Text"] == null)
                {
                    RadGridView1.CancelEdit();
                    return;
                }
                StringWrapper sw = new StringWrapper();
                sw.Text = dictNewOne["Text"].ToString();
                viewModel.AddorEditValueMethod(e.NewData as StringWrapper, e.EditOperationType.ToString(), sw);

            }
            else if (e.EditOperationType == GridViewEditOperationType.Insert)
            {
                StringWrapper sw = new StringWrapper();
                // An insert has no prior value, so an empty StringWrapper stands as the old entry,
                // with the operation string "Insert".
                viewModel.AddorEditValueMethod(e.NewData as StringWrapper, e.EditOperationType.ToString(), new StringWrapper());
            }
        }

        private void AdvancedFilterConditionGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {

            if (e.EditAction == GridViewEditAction.Cancel)
                return;

            var viewModel = this.DataContext as PBIFilterViewModel;
           
        }
        /// <summary>
        /// Reads and writes the view model's ReadOnly flag; the cancel button checks it before
        /// prompting.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                PBIFilterViewModel tcvm = this.DataContext as PBIFilterViewModel;
                return tcvm.ReadOnly;
            }
            set
            {
                PBIFilterViewModel tcvm = this.DataContext as PBIFilterViewModel;
                tcvm.ReadOnly = value;
            }
        }
        private void btnCancelFilterChanges_Click(object sender, RoutedEventArgs e)
        {
            // In read-only mode there are no changes to discard, so the confirmation is skipped.
            if (IsReadOnly)
            {
                return;
            }
            var confirm = Selvivik.Common.Controls.RadWindowConfirmation.Confirm(string.Format("Do you want to discard all the filter(s) changes ?", Environment.NewLine));
        }

        public System.Collections.ObjectModel.ObservableCollection<Selvivik.Entities.PowerBIFilter> GetFiltersCollection()
        {
            PBIFilterViewModel tcvm = this.DataContext as PBIFilterViewModel;
            return tcvm != null ? tcvm.FiltersCollection : null;
        }

        public bool IsFilterDataChanged()
        {
            PBIFilterViewModel tcvm = this.DataContext as PBIFilterViewModel;
            return tcvm != null ? tcvm.IsFilterDataChanged : false;
        }

        private void btnAddNewvalue_Click(object sender, RoutedEventArgs e)
        {

        }

        private void AdvanceFilterValueGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.EditAction == GridViewEditAction.Cancel)
                return;
            
            // The committed row is read as a conditions object; its Operator is read before the
            // view model is fetched.
            conditions newcond = e.NewData as conditions;
            var op = newcond.Operator;

            var viewModel = this.DataContext as PBIFilterViewModel;
            if (e.EditOperationType == GridViewEditOperationType.Edit)
            {
                // For an edit, the pre-edit row arrives in OldValues as a conditions object and is
                // passed on as the value being replaced.
                conditions oldcond = e.OldValues as conditions;
                
                viewModel.AddorEditConditionMethod(newcond, e.EditOperationType.ToString(), oldcond);

            }
            else if (e.EditOperationType == GridViewEditOperationType.Insert)
            {
                // An insert gets a fresh conditions object as its placeholder prior value.
                viewModel.AddorEditConditionMethod(newcond, e.EditOperationType.ToString(), new conditions());
            }

         
        }

        /// <summary>
        /// This property will give you the view model that was bound for this view.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (DataContext != null && DataContext is IViewModel)
                {
                    return DataContext as IViewModel;
                }
                return null;
            }
            set
            {
                DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            // Replaces whatever DataContext held with a view model built by the parameterless
            // constructor.
            PBIFilterViewModel viewModel = new PBIFilterViewModel();
            this.DataSource = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null && this.DataSource is IViewModel)
            {
                // The cast requires the bound view model to be a PBIFilterViewModel; the step is
                // stored as CurrentStep_Mapping.
                PBIFilterViewModel viewModel = (PBIFilterViewModel)this.DataSource;
                viewModel.CurrentStep_Mapping = currentStep;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PBIFilterViewModel viewModel = this.DataContext as PBIFilterViewModel;
            // The sender checkbox's own state decides whether all BASIC filters are checked or
            // cleared; the next handler does the same for ADVANCED.
            viewModel.CheckAllFilters(((CheckBox)sender).IsChecked.Value, PowerBIFilterType.BASIC);
        }
        private void AdvCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PBIFilterViewModel viewModel = this.DataContext as PBIFilterViewModel;
            viewModel.CheckAllFilters(((CheckBox)sender).IsChecked.Value, PowerBIFilterType.ADVANCED);
        }

        private void btnSaveFilterChanges_Click(object sender, RoutedEventArgs e)
        {
        }
       
    }
}
