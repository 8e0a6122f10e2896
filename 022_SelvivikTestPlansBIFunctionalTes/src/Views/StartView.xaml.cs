/*
 * Code-behind for the start page of a two-page wizard that gathers connections and Tableau views
 * before saving a test plan. Handlers read the StartViewModel that InitializeViewSource puts in
 * DataContext. They either call into it or set RadWizard_SelectedPageIndex to move between page 0
 * and page 1. Only when the asynchronous SaveTestplan reports success does the view raise a "Home"
 * menu-selection event carrying the test plan. Most handlers log exceptions through Logger4Net
 * instead of letting them reach the UI.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Task = System.Threading.Tasks.Task;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : UserControl, IView
    {
        #region Constructors
        public StartView()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        /// <summary>
        /// The clicked RadMenuItem's CommandParameter is turned into a string and passed to
        /// AddConnectionCommand; a missing StartViewModel, a sender of another type or a null
        /// parameter ends as a logged, swallowed exception.
        /// </summary>
        private void BIItem_Click(object sender, RadRoutedEventArgs e)
        {
            try
            {
                (DataContext as StartViewModel).AddConnectionCommand.Execute(((sender as RadMenuItem).CommandParameter).ToString());
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        private async void RadButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is StartViewModel)
            {
                var viewModel = (StartViewModel)DataContext;
                // ConfigureAwait(true) resumes on the UI thread, which the event raise below and
                // its listeners need because they work with this control.
                var bIsSaved = await viewModel.SaveTestplan().ConfigureAwait(true);
                if (bIsSaved)
                {
                    try
                    {
                        // Raised only after a successful save, so listeners go home with the saved
                        // TestPlan as Data.
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = viewModel.TestPlan });
                    }
                    catch (Exception ex) { Logger4Net.WriteException(ex); }
                }
            }
        }

        #region WizardButton Events
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is StartViewModel)
            {
                var viewModel = (StartViewModel)this.DataContext;
                try
                {
                    // Index 1 selects the wizard's second page.
                    if (viewModel != null) { viewModel.RadWizard_SelectedPageIndex = 1; }
                }
                catch (Exception ex) { Logger4Net.WriteException(ex); }
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            {
                if (this.DataContext != null && this.DataContext is StartViewModel)
                {
                    var viewModel = (StartViewModel)this.DataContext;
                    try
                    {
                        // Index 0 returns to the first page.
                        if (viewModel != null) { viewModel.RadWizard_SelectedPageIndex = 0; }
                    }
                    catch (Exception ex) { Logger4Net.WriteException(ex); }
                }
            }
        }
        #endregion

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                StartViewModel viewModel = (StartViewModel)DataSource;

                // IsChecked.Value throws when a three-state box is indeterminate; that case is
                // caught and logged, leaving every selection unchanged.
                bool checkValue = ((CheckBox)sender).IsChecked.Value;
                // ToList takes a snapshot so ForEach can set IsSelected on every Tableau view to
                // the header box's state.
                viewModel.TableauViewsCollection.ToList().ForEach(t => t.IsSelected = checkValue);             
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }
        #endregion 

        #region IView
        public IViewModel DataSource
        {
            get
            {
                if (DataContext != null && DataContext is IViewModel)
                { return (IViewModel)DataContext; }
                else { return null; }
            }
            set
            {
                DataContext = value;
            }
        }
        public void InitializeViewSource()
        {
            var viewModel = new StartViewModel();
            DataSource = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource != null)
            {
                var viewModel = DataSource as StartViewModel;
                viewModel.CurrentStep = currentStep;
            }
        }
        #endregion
        }
}
