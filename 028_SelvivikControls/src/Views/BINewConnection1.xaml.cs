/*
 * Code-behind for a connection wizard built on a Telerik RadWizard and bound to a
 * BIConnectionViewModel_New, which comes either from a caller-supplied BIModel or from
 * InitializeViewSource. Button handlers take the view model from DataContext, run one of its
 * commands, then queue a Dispatcher callback that moves the wizard to the page matching the view
 * model's CurrentStep and writes that page index back. Wizard state therefore lives in the view
 * model, and the view only mirrors it. New grid rows are created from the view model's
 * Selenium_Scripts table.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using System.Data;
using Telerik.Windows.Controls.GridView;
using Selvivik.Lib;
using Selvivik.Data;
using System.Linq;
using Telerik.Windows.Controls.Wizard;
using Selvivik.Common.Logging;
namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for BINewConnection1.xaml
    /// </summary>
    public partial class BINewConnection1 : UserControl, IView
    {
        /// <summary>
        /// Backing field for ViewModel; only the BIModel constructor sets it, so after the
        /// parameterless constructor it stays null and the handlers rely on DataContext instead.
        /// </summary>
        private BIConnectionViewModel_New _viewModel;


        /// <summary>
        /// Default constructor for this view
        /// </summary>
        public BINewConnection1()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Property for accessing the view model that has been binded to the control
        /// </summary>
        public BIConnectionViewModel_New ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }


        private void ConnectionView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null
                && DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New viewModel;
                viewModel = (BIConnectionViewModel_New)this.DataContext;
            }
        }


        /// <summary>
        /// constructor that takes the connection model explicitly from the caller instead of letting the view create it
        /// </summary>
        /// <param name="connectionModel"></param>
        public BINewConnection1(BIModel connectionModel)
        {
            InitializeComponent();
            // The same instance becomes DataContext, so XAML bindings and the handlers'
            // DataContext casts all see the view model built from the caller's model.
            ViewModel = new BIConnectionViewModel_New(connectionModel);
            DataContext = ViewModel;
        }


        #region IView Members

        public IViewModel DataSource
        {
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
        /// <summary>
        /// This function initializes data source of the control for this view
        /// </summary>
        public void InitializeViewSource()
        {
            // Replaces DataContext without touching ViewModel, so ViewModel can still point at an
            // earlier instance after this call.
            this.DataContext = new BIConnectionViewModel_New();
        }

        /// <summary>
        /// This methos sets the current step of the wizard in the corresponding viewmodel based on the step that the user has selected
        /// in the wizard bar
        /// </summary>
        /// <param name="step"></param>
        public void SetCurrentStep(ProgressBarItem step)
        {
            if (DataSource != null)
            {
                BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)DataSource;
                // The whole step is handed to the view model as its current parameters.
                viewModel.Current_Parameters = step;
               
            }

            // Runs even when DataSource is null and always shows the first page, whatever step was
            // passed.
            radWizard.SelectedPage = this.radWizard.WizardPages[0];
        }

        #endregion

        private void Event_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
            }
        }

        private void RadGridView_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
            if (DataContext != null && DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
                // AddNew on the DefaultView gives a DataRowView tied to the Selenium_Scripts
                // table; passing it as NewObject makes the grid edit that row instead of building
                // its own item, and ADO.NET adds the row to the table when the edit ends.
                DataRowView newRow = viewModel.BIConnection.Selenium_Scripts.DefaultView.AddNew();
                e.NewObject = newRow;

            }

        }

        private void radGridView_RowEditEnded(object sender, Telerik.Windows.Controls.GridViewRowEditEndedEventArgs e)
        {
            if (e.EditAction == Telerik.Windows.Controls.GridView.GridViewEditAction.Cancel)
                return;
            Telerik.Windows.Controls.GridViewEditOperationType operationType = e.EditOperationType;
        }

        private void wizard_Completed(object sender, WizardCompletedEventArgs e)
        {
            
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Expects DataContext to be a BIConnectionViewModel_New; the direct cast throws if it
            // is anything else.
            BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
            viewModel.CloseCommand.Execute("");
        }

        private void Test_Click(object sender, RoutedEventArgs e)
        {
            BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
            viewModel.TestApiCommand.Execute("");
        }


        private void RadWizard_Next(object sender, RoutedEventArgs e)
        {
            BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
            // The command moves the view model's CurrentStep; the string argument is passed
            // through unchanged.
            viewModel.NextCommand.Execute("SSO/Web");
            // Queued with BeginInvoke so the page change runs after this handler returns, once the
            // command has updated CurrentStep. Step Ids are 1-based: Id 3 selects WizardPages[2];
            // an Id of 0 or above the page count would index outside the collection.
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                radWizard.SelectedPage = radWizard.WizardPages[viewModel.CurrentStep.Id - 1];
                // Stores the index of the page actually shown, so the view model's index matches
                // the wizard.
                viewModel.Radwizard_selectedpageindex = radWizard.SelectedPage.Index;

            }));
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
            // Goes back one step, then the queued callback aligns the wizard page the same way as
            // in RadWizard_Next.
            viewModel.BackCommand.Execute("");
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                radWizard.SelectedPage = radWizard.WizardPages[viewModel.CurrentStep.Id - 1];
                viewModel.Radwizard_selectedpageindex = radWizard.SelectedPage.Index;

            }));
        }

        private void single_sign_on_window_Show(object sender, RoutedEventArgs e)
        {
            BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
            // Runs the same back step and page sync as Back_Click.
            viewModel.BackCommand.Execute("");
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                radWizard.SelectedPage = radWizard.WizardPages[viewModel.CurrentStep.Id - 1];
                viewModel.Radwizard_selectedpageindex = radWizard.SelectedPage.Index;

            }));
        }

        private void Conn_Info_click(object sender, RoutedEventArgs e)
        {
            BIConnectionViewModel_New viewModel = (BIConnectionViewModel_New)this.DataContext;
            // Calls the view model's two-step back action directly rather than through a command,
            // then syncs the page.
            viewModel.BackStepAction_TwoSteps("");
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                radWizard.SelectedPage = radWizard.WizardPages[viewModel.CurrentStep.Id - 1];
                viewModel.Radwizard_selectedpageindex = radWizard.SelectedPage.Index;

            }));
        }

        private void apply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the expander; any exception is logged and swallowed so the click never
                // propagates an error.
                radExpander.IsExpanded = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
