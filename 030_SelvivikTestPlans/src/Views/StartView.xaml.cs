/*
 * Code-behind for two WPF user controls built from XAML. StartView passes Telerik menu clicks,
 * data form field generation, grid data loading and button clicks to the BIRegressionViewModel
 * held in its DataContext. Wizard navigation works by setting the view model's
 * Radwizard_selectedpageindex. Saving runs the view model's SaveAction check, then its
 * SaveCommand, and then raises a menu selection event that carries the test plan. StatisticsView
 * has no logic beyond loading its markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using Selvivik.Common.Events;
using Selvivik.TestPlans.ViewModel;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : UserControl
    {
        #region Constructors

        public StartView()
        {
            // Builds the controls declared in StartView.xaml; the handlers below can only fire
            // once the events declared there are wired up here.
            this.InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Passes the clicked menu item's CommandParameter, as a string, to the view model's
        /// AddConnectionCommand. A DataContext of another type or a null parameter throws inside
        /// the try, so the error is only logged and the click has no other effect.
        /// </summary>
        private void BIItem_Click(object sender, RadRoutedEventArgs e)
        {
            try
            {
                ((BIRegressionViewModel)this.DataContext).AddConnectionCommand.Execute(((Telerik.Windows.Controls.RadMenuItem)sender).CommandParameter.ToString());
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
            // Only the three labels matched here stay visible on the generated form, and every
            // other field is collapsed. For example, "EmailAddress" is shown as "Email Address".
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    // The label text stays the same, but matching this case keeps the Name field
                    // out of the default branch that collapses it.
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                    break;
                case "EmailAddress":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                    break;
                case "Notification_Type":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                    break;
                default:
                    e.DataField.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void grid_Details_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            // A direct cast, so a DataContext of another non-null type throws here, before the
            // null check below.
            BIRegressionViewModel  viewModel = (BIRegressionViewModel)this.DataContext;
          

            // First makes every column visible, so a column hidden during an earlier load for
            // another BI type does not stay hidden.
            if (viewModel != null)
            {
                Telerik.Windows.Controls.RadGridView rgv = (Telerik.Windows.Controls.RadGridView)sender;
                foreach (GridViewDataColumn column in rgv.Columns)
                {
                    column.IsVisible = true;
                }
            }
            // Each of the three BI types tested here hides the same three prompt columns; other
            // software types keep every column shown.
            if (viewModel != null && viewModel.TestPlan.BIModel.BI_Type.softwareType == BISoftware.SAPHANA)        
            {
                Telerik.Windows.Controls.RadGridView rgv = (Telerik.Windows.Controls.RadGridView)sender;
                if (rgv != null)
                {
                    foreach (GridViewDataColumn column in rgv.Columns)
                    {
                        try
                        {
                            // Headers are matched after trimming, so padded header text still
                            // counts. A header that throws, for example a null one, is skipped by
                            // the empty catch and that column stays visible.
                            if (column.Header.ToString().Trim() == "Prompts Result" || column.Header.ToString().Trim() == "Prompts Benchmark" || column.Header.ToString().Trim() == "Prompt Differences")
                            {
                                column.IsVisible = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            if (viewModel != null && viewModel.TestPlan.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                Telerik.Windows.Controls.RadGridView rgv = (Telerik.Windows.Controls.RadGridView)sender;
                if (rgv != null)
                {
                    foreach (GridViewDataColumn column in rgv.Columns)
                    {
                        try
                        {
                            if (column.Header.ToString().Trim() == "Prompts Result" || column.Header.ToString().Trim() == "Prompts Benchmark" || column.Header.ToString().Trim() == "Prompt Differences")
                            {
                                column.IsVisible = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            if (viewModel != null && viewModel.TestPlan.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
            {
                Telerik.Windows.Controls.RadGridView rgv = (Telerik.Windows.Controls.RadGridView)sender;
                if (rgv != null)
                {
                    foreach (GridViewDataColumn column in rgv.Columns)
                    {
                        try
                        {
                            if (column.Header.ToString().Trim() == "Prompts Result" || column.Header.ToString().Trim() == "Prompts Benchmark" || column.Header.ToString().Trim() == "Prompt Differences")
                            {
                                column.IsVisible = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the test plan and returns to the home menu, but only when the DataContext is a
        /// BIRegressionViewModel.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIRegressionViewModel)
            {
                BIRegressionViewModel biRegressionViewModel = (BIRegressionViewModel)this.DataContext;
                // When SaveAction returns false, the method stops here, so neither the save
                // command nor the navigation runs.
                bool result = biRegressionViewModel.SaveAction();
                if (!result)
                {
                    return;
                }
                biRegressionViewModel.SaveCommand.Execute(null);
                try
                {
                    // Raises the menu selection change with the "Home" tag and the current test
                    // plan as data; a failure while raising it is logged rather than passed back
                    // to the click.
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = biRegressionViewModel.TestPlan });
                }
                catch (Exception exc)
                {
                    Logger4Net.WriteException(exc);
                }
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIRegressionViewModel)
            {
                BIRegressionViewModel biRegressionViewModel = (BIRegressionViewModel)this.DataContext;
                try
                {
                    if (biRegressionViewModel != null)
                    {
                        // Moves the wizard from the first page (index 0) to the page at index 1.
                        biRegressionViewModel.Radwizard_selectedpageindex = 1;
                    }
                }
                catch (Exception exc)
                {
                    Logger4Net.WriteException(exc);
                }
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIRegressionViewModel)
            {
                BIRegressionViewModel biRegressionViewModel = (BIRegressionViewModel)this.DataContext;
                try
                {
                    if (biRegressionViewModel != null)
                    {
                        // Returns the wizard to the page at index 0, undoing what NextButton_Click
                        // set.
                        biRegressionViewModel.Radwizard_selectedpageindex = 0;
                    }
                }
                catch (Exception exc)
                {
                    Logger4Net.WriteException(exc);
                }
            }
        }
    }

    /// <summary>
    /// Interaction logic for StatisticsView.xaml
    /// </summary>
    public partial class StatisticsView : UserControl
    {
        #region Constructors

        public StatisticsView()
        {
            // Loads the controls declared in StatisticsView.xaml; this class has no other
            // behaviour.
            InitializeComponent();
        }
        #endregion
    }
}
