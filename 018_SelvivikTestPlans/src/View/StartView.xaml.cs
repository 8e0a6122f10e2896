/*
 * Hosts the start screen of the test plan wizard, backed by a BISubjectAreaViewModel that
 * InitializeViewSource creates and stores as the DataContext. Menu items add connections through
 * the view model's AddConnectionCommand. Next and Back move the wizard by setting
 * Radwizard_selectedpageindex to 1 or 0. The save button runs SaveAction on a worker thread, and a
 * successful save raises a menu selection change to Home carrying the view model's TestPlan.
 * Errors in the menu, navigation and event-raising steps are logged with Logger4Net.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Expression.Interactivity.Core;
using Telerik.Windows.Controls;

using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Telerik.Windows.Data;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.View
{
    public partial class StartView : UserControl, IView
    {
        public StartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The clicked RadMenuItem's CommandParameter, turned into a string, is the command
        /// argument. A DataContext of another type, or a missing parameter, ends in the catch and
        /// is only logged.
        /// </summary>
        private void BIItem_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
          try
            {
                ((Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)this.DataContext).AddConnectionCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Null unless the DataContext is an IViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

       
        public void InitializeViewSource()
        {
            Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel newInstance = new Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel();
            DataSource = newInstance;
        }

     
        /// <summary>
        /// Only stores the step on the view model; nothing is reloaded here.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel vm = (Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)DataSource;
                vm.CurrentStep = currentStep;
            }
        }

        private async void RadButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel vm = (Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)DataSource;
                bool bStatus;
               
                // SaveAction runs on the thread pool so the UI stays responsive. The await resumes
                // on the UI thread before the event is raised.
                bStatus=await Task.Run(() => vm.SaveAction());
                // Only a true result goes on to raise the event; a false one ends the handler with
                // nothing further done.
                if(bStatus)
                {
                    try
                    {
                        // The Tag Home names the menu target, and Data hands the view model's
                        // TestPlan to whoever handles the event.
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = vm.TestPlan });
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
        }

        private void NextButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
             // Sets Radwizard_selectedpageindex to 1, and Back sets it to 0, so these two buttons
             // switch the index between those two values only.
             if (this.DataContext != null && this.DataContext is Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)
            {
                Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel vm = (Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)(this.DataContext);
                try
                {
                    if (vm != null)
                    {
                        vm.Radwizard_selectedpageindex = 1;
                    }
                }
                catch (Exception excp)
                {
                    Logger4Net.WriteException(excp);
                }
            }
            
        }

        private void BackButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
             // If the DataContext is any other type, the click does nothing.
             if (this.DataContext != null && this.DataContext is Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)
            {
                Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel vm = (Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)(this.DataContext);
                try
                {
                    if (vm != null)
                    {
                        vm.Radwizard_selectedpageindex = 0;
                    }
                }
                catch (Exception excp)
                {
                    Logger4Net.WriteException(excp);
                }
            }
            
        }
    }
}
