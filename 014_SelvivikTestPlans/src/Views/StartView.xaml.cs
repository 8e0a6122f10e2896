/*
 * Code-behind that forwards clicks in the start view to a BICrossEnvironmentViewModel held in
 * DataContext. Menu items pass their command parameter as a string to the view model's
 * add-connection command. The save button returns to the home menu only after the view model's
 * save succeeds, and the next and back buttons switch the wizard between pages 1 and 0. Each
 * handler logs exceptions through Logger4Net instead of letting them propagate. Handlers other
 * than the menu item do nothing when DataContext is not that view model.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using Selvivik.TestPlans.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The DataContext cast and the sender cast are both unchecked, so a different DataContext
        /// type or a null CommandParameter throws here and is only logged.
        /// </summary>
        private void BIItem_Click(object sender, RadRoutedEventArgs e)
        {
            try
            {
                ((BICrossEnvironmentViewModel)DataContext).AddConnectionCommand.Execute(((Telerik.Windows.Controls.RadMenuItem)sender).CommandParameter.ToString());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {

            if (DataContext != null && DataContext is Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel)
            {
                Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel vm = (Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel)DataContext;
                // A false result from Savecommand ends the handler before navigation, so the user
                // stays on this view.
                if (!vm.Savecommand())
                {
                    return;
                }
                try
                {
                    // Tag "Home" selects where to go, and the view model's TestPlan travels as
                    // Data so the listener receives the plan that was just saved.
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = vm.TestPlan });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {

            if (DataContext != null && DataContext is Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel)
            {
                Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel vm = (Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel)DataContext;
                try
                {
                    if (vm != null)
                    {
                        // Index 1 is the second wizard page; BackButton_Click sets 0 to return to
                        // the first.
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
            if (DataContext != null && DataContext is Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel)
            {
                Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel vm = (Selvivik.TestPlans.ViewModel.BICrossEnvironmentViewModel)DataContext;
                try
                {
                    if (vm != null)
                    {
                        vm.Radwizard_selectedpageindex = 0;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Walks up the Parent chain, starting with model itself, and returns the nearest model
        /// whose ModelType is User; for example, a model with a User grandparent returns that
        /// grandparent. It returns null when no ancestor matches, and a null model argument throws.
        /// </summary>
        private BIModel GetBIModelUser(BIModel model)
        {
            BIModel biModel = null;
            if (model.ModelType == BIModelType.User)
            {
                biModel = model;
            }
            else if (model.Parent != null)
            {
                biModel = GetBIModelUser(model.Parent);
            }
            return biModel;
        }
    }
}
