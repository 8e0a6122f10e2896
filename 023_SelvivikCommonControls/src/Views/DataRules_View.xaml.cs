/*
 * Hosts the visual data-rule editor: the constructor creates a VisualDataRules_ViewModel, makes it
 * the DataContext and loads its menu collection. Event handlers copy editor text into the view
 * model's rule Query, set the rule's enabled flag from a checkbox, run the rule test command and
 * pass clicked grid rows to the view model. TestCase, Testplan, Repository and bimodel read and
 * write the same members on that view model, so they depend on DataContext still holding that
 * type.
 */
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selvivik.CommonControls.Model.PowerBI;
using Telerik.Windows.Controls.GridView;


namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DataRules_View.xaml
    /// </summary>
    public partial class DataRules_View : UserControl, IView
    {
        BIModel _biModel;
        public DataRules_View()
        {
            InitializeComponent();
            VisualDataRules_ViewModel viewmodel = new VisualDataRules_ViewModel();
            this.DataContext = viewmodel;
            viewmodel.Load_Menu_Collection();
        }


        private void txtSource_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (DataSource != null && DataSource != null)
                {
                    VisualDataRules_ViewModel dataRule_ViewModel = (VisualDataRules_ViewModel)DataSource;
                    MvvmTextEditor txtEditor = sender as MvvmTextEditor;
                    // Each text change overwrites the whole Query with the editor's ScriptText; if
                    // sender is not an MvvmTextEditor, the error is caught and logged rather than
                    // thrown.
                    dataRule_ViewModel.Visual_Rule.Query = txtEditor.ScriptText;
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }


        private void grd_src_columns_RowLoaded(object sender, RowLoadedEventArgs e)
        {

            GridViewRow row = e.Row as GridViewRow;
            if (row != null)
            {
                // Passing true as handledEventsToo makes the handler run even when the grid row
                // has already marked the left mouse-up event handled. Despite its name, the
                // handler is attached to the mouse-up event.
                row.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(GridViewRow_MouseLeftButtonDown), true);
            }


        }

        private void GridViewRow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            VisualDataRules_ViewModel viewModel = (VisualDataRules_ViewModel)DataSource;
            // The row's bound data item, not the row itself, is passed to ColClickCommandAction.
            viewModel.ColClickCommandAction(((GridViewRow)sender).Item);

        }
        /// <summary>
        /// The getter returns DataContext only when it implements IViewModel and returns null
        /// otherwise. The setter replaces DataContext with any value, including null.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null)
                {
                    if (this.DataContext is IViewModel)
                    {
                        return (IViewModel)this.DataContext;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// This property and the next three use an as-cast, so they throw NullReferenceException
        /// whenever DataContext is not a VisualDataRules_ViewModel, for example after DataSource is
        /// set to another view model.
        /// </summary>
        public PBIVisual TestCase
        {

            get
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                return viewModel.TestCase;
            }
            set
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                viewModel.TestCase = value;
            }
        }

        public TestPlan Testplan
        {
            get
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                return viewModel.Testplan;
            }
            set
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                viewModel.Testplan = value;
            }
        }


        public Repository Repository
        {
            get
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                return viewModel.Repository;
            }
            set
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                viewModel.Repository = value;
            }
        }

        public BIModel bimodel
        {
            get
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                return viewModel.bimodel;
            }
            set
            {
                VisualDataRules_ViewModel viewModel = this.DataContext as VisualDataRules_ViewModel;
                viewModel.bimodel = value;
            }
        }



        /// <summary>
        /// Has no body, so calling it has no effect on this view.
        /// </summary>
        public void InitializeViewSource()
        {
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        private void Test_Click(object sender, RoutedEventArgs e)
        {
            var tempViewModel = this.DataContext as VisualDataRules_ViewModel;
            // The command runs with an empty string as its parameter.
            tempViewModel.TestRuleCommand.Execute("");
        }

        private void Enable_Rule_Click(object sender, RoutedEventArgs e)
        {
            var tempViewModel = this.DataContext as VisualDataRules_ViewModel;
            // IsChecked is bool?, so a three-state checkbox in its indeterminate state writes null
            // into Is_Enabled.
            tempViewModel.Visual_Rule.Is_Enabled = (sender as CheckBox).IsChecked;
        }

        private void CheckBox_Checked_Child(object sender, RoutedEventArgs e)
        {
        }
    }
}
