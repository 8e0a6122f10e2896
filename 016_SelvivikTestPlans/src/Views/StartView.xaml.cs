/*
 * Code-behind for a view whose DataContext is expected to be a BIUpgradeViewModel; each handler
 * forwards a UI action to that view model. A menu item's CommandParameter is passed as text to
 * AddConnectionCommand. The button saves through Savecommand and, on success, raises the
 * menu-selection event that returns to "Home". Next and Back move the wizard by setting the page
 * index. Exceptions inside the handlers are logged through Logger4Net instead of reaching the UI.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.ViewModel;
using System;
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView
    {

        public StartView()
        {
            InitializeComponent();
        }

        #region Radmenu item click
        /// <summary>
        /// The DataContext and sender casts are unchecked, so a view model of another type or a
        /// null CommandParameter throws here, and the catch below logs it.
        /// </summary>
        private void BIItem_Click(object sender, RadRoutedEventArgs e)
        {
            try
            {
                ((BIUpgradeViewModel)DataContext).AddConnectionCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion

        #region RadButton Click
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIUpgradeViewModel)
            {
                BIUpgradeViewModel tpView = (BIUpgradeViewModel)this.DataContext;
                bool result = tpView.Savecommand();
                // A failed save returns early, so no navigation event is raised and the user stays
                // on this view.
                if (!result)
                {
                    return;
                }
                try
                {
                    // Listeners receive the tag "Home" with the saved test plan as Data, and any
                    // exception they throw is logged here.
                    EventsHandler.RaiseOnMenuSelectionChanged(
                        this,
                        new CommonEventArgs()
                        {
                            Tag = "Home",
                            Data = tpView.TestPlan
                        });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

            }
        }
        #endregion

        #region RadWizard
        /// <summary>
        /// Index 1 selects the wizard's second page, the one after the first.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIUpgradeViewModel)
            {
                BIUpgradeViewModel tpView = (BIUpgradeViewModel)this.DataContext;
                try
                {
                    if (tpView != null)
                    {
                        ((BIUpgradeViewModel)tpView).Radwizard_selectedpageindex = 1;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

            }
        }

        /// <summary>
        /// Index 0 returns the wizard to its first page.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIUpgradeViewModel)
            {
                BIUpgradeViewModel tpView = (BIUpgradeViewModel)this.DataContext;
                try
                {
                    if (tpView != null)
                    {
                        ((BIUpgradeViewModel)tpView).Radwizard_selectedpageindex = 0;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

            }
        }
        #endregion
    }
}
