/*
 * Code-behind that connects the start view's XAML to a StartViewModel, which InitializeViewSource
 * creates as the DataContext. Clicks on menu items pass each item's CommandParameter as text to
 * the view model's add-connection commands. The checkbox handler copies the view model's settings
 * into the current step's parameters and into the test plan. The save button runs SaveAction in
 * the background and, on success, raises a menu change to Home carrying the test plan. The next
 * and back buttons move the wizard by setting its page index to 1 or 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Selvivik.Common.Events;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.Entities;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : UserControl , IView
    {
        #region Constructor

        /// <summary>
        /// constructor to initialize
        /// </summary>
        public StartView()
        {
            InitializeComponent();
        }

        #region Overriden events
        /// <summary>
        /// Event handler for the BI item click. Passes the clicked item
        /// to the add connection command
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">arguments</param>
        private void BIItem_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Any exception is logged here rather than propagated. This covers a null
            // CommandParameter, a sender that is not a RadMenuItem, or a DataContext that is not a
            // StartViewModel.
            try
            {
                ((StartViewModel)DataContext).AddConnectionCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion


        #endregion

        #region IView Members

        /// <summary>
        /// Viewmodel instance
        /// </summary>
        public IViewModel DataSource
        {
            // Returns null when DataContext is unset or is not an IViewModel, and SetCurrentStep
            // then does nothing.
            get { return DataContext as IViewModel; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Initialise viewmodel
        /// </summary>
        public void InitializeViewSource()
        {
            // Replaces the current DataContext, so each call starts a fresh StartViewModel with no
            // step assigned.
            DataSource = new StartViewModel();
        }

        /// <summary>
        /// Set Step Data
        /// </summary>
        /// <param name="currentStep">data to be set</param>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                // Throws InvalidCastException if DataSource is an IViewModel other than
                // StartViewModel.
                var vm = (StartViewModel)DataSource;
                vm.CurrentStep = currentStep;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // This handler casts without any check or try block. A DataContext other than
            // StartViewModel, or a null CurrentStep, raises an exception that is not caught here.
            StartViewModel vm = (StartViewModel)this.DataContext;
            vm.CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, vm.Settings);

            // The settings are stored and then read back, so the plan receives the stored value as
            // text. If the stored value is null, the plan keeps its previous Settings.
            object settingObj = vm.CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings);
            if (settingObj != null)
            {
                vm.Test_Plan.Settings = settingObj.ToString();
            }
            // The plan is written into the step after its Settings change, so the step holds the
            // updated plan.
            vm.CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, vm.Test_Plan);
        }

        #endregion
        private async void RadButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource != null && DataSource != null)
            {
                var vm = (StartViewModel)DataSource;
                // SaveAction runs on a thread-pool thread so the UI stays responsive. After the
                // await, the code resumes on the UI thread, where the event is raised. An
                // exception from SaveAction is not caught.
                bool success = await Task.Run(() => vm.SaveAction());
                if (success)
                {
                    try
                    {
                        // Only a successful save raises the menu change to Home with the test
                        // plan. A failed save leaves the user on this view.
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = vm.Test_Plan });
                    }
                    catch(Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is StartViewModel)
            {
                var vm = ((StartViewModel)DataContext);
                try
                {
                    if (vm != null)
                    {
                        // Index 1 selects the second wizard page, and BackButton_Click returns to
                        // index 0.
                        vm.Radwizard_selectedpageindex = 1;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is StartViewModel)
            {
                var vm = ((StartViewModel)DataContext);
                try
                {
                    if (vm != null)
                    {
                        // Index 0 is the first wizard page, the one that NextButton_Click leaves.
                        vm.Radwizard_selectedpageindex = 0;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        private void DBItem_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                ((StartViewModel)DataContext).AddDBConnectionCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
