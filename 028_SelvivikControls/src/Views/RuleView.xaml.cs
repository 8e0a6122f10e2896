/*
 * A user control whose handlers all work through the MainControlViewModel held in DataContext.
 * Refresh replaces the tree data's rule-view collection with a fresh load from the selected
 * repository. The grid's grouping handler turns away grouping on one column and shows an alert.
 * New adds a rule item to the main control. InitializeViewSource puts a new MainControlViewModel
 * in place, and the handlers cast DataContext to that type directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using Selvivik;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;

using Rules;

namespace Selvivik.Controls.Views
{
    public partial class RuleView : UserControl, IView
    {
        /// <summary>
        /// View listing rule views with a Refresh button that reloads them from the database and a
        /// New button that opens a new rule.
        /// </summary>
        public RuleView()
        {
            this.InitializeComponent();
        }

        #region IView Implementation

        public IViewModel DataSource
        {
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public void InitializeViewSource()
        {
            // Replaces any current data context with a new view model, so state held by an earlier
            // one is dropped.
            this.DataContext = new Selvivik.Controls.ViewModel.MainControlViewModel();
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        #endregion

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            var mainVm = (Selvivik.Controls.ViewModel.MainControlViewModel)this.DataContext;

            // Nothing is reloaded while the collection is still null; only an existing list is
            // refreshed.
            if (mainVm != null && mainVm.TreeData.Rule_Views != null)
            {
                // Clearing first empties the old collection instance for anything still holding
                // it, before the property receives the newly loaded one.
                mainVm.TreeData.Rule_Views.Clear();

                mainVm.TreeData.Rule_Views = DBManager.LoadRulesViews(mainVm.TreeData.SelectedRepository);
            }
        }

        private void grid_TPS_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            // Only placing a new group is checked; other grouping actions pass through untouched.
            if (e.Action == GroupingEventAction.Place)
            {
                var c = (e.GroupDescriptor as ColumnGroupDescriptor).Column as GridViewDataColumn;

                string columnName = c.DataMemberBinding.Path.Path.ToString();
                if (columnName == "[Rule_bitool]")
                {
                    // Cancelling keeps the column out of the grouping, and the alert below tells
                    // the user why.
                    e.Cancel = true;

                    // The alert is queued through the application dispatcher rather than shown
                    // inside the grouping event itself.
                    Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        var textBlock = new System.Windows.Controls.TextBlock();

                        textBlock.MaxWidth = 350;
                        textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                        textBlock.Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335").ToString();
                            
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = textBlock,
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                }
            }
        }

        private async void RadButton_RuleView_Click(object sender, RoutedEventArgs e)
        {
            bool success = true;

            try
            {
                // A new rule opens in its own tab, as the Rules screen's New does.
                var mainVm = (Selvivik.Controls.ViewModel.MainControlViewModel)this.DataContext;
                if (mainVm != null)
                {
                    mainVm.AddToControl(new RuleItem() { Name = "BIRule", TaskName = "RULE", Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV149").ToString(), StyleName = "DashboardHomeButton" }, false, null);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, because an exception leaving an async void
                // handler has no caller to catch it.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
