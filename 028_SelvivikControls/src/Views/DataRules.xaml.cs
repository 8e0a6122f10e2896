/*
 * Code-behind for a grid of rules taken from MainControlViewModel.TreeData.Rule_Models. The
 * refresh button reloads the rules for the selected repository. Dropping the BI tool column onto
 * the grouping area is cancelled with an alert. Double-clicking a rule opens it through
 * AddToControl, and the new-rule button opens a freshly built RuleItem the same way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;


using Selvivik.Controls.ViewModel;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Data;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for DataRules.xaml
    /// </summary>
    public partial class DataRules : UserControl
    {
        public DataRules()
        {
            InitializeComponent();
        }

        #region Rules - BI

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            MainControlViewModel ViewModel = (MainControlViewModel)this.DataContext;
            // Reloads only when a collection already exists; if Rule_Models is null, the button
            // does nothing.
            if (ViewModel != null && ViewModel.TreeData.Rule_Models != null)
            {
                // The old collection is emptied before the new one is assigned, so anything still
                // holding the old instance sees no rules.
                ViewModel.TreeData.Rule_Models.Clear();
                ViewModel.TreeData.Rule_Models = DBManager.LoadAllRules(ViewModel.TreeData.SelectedRepository);
            }
        }
        private void grid_TPS_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            // Only a Place action on the column bound to "[Rule_bitool]" is cancelled; every other
            // column groups as normal.
            if (e.Action == GroupingEventAction.Place && ((e.GroupDescriptor as ColumnGroupDescriptor).Column as GridViewDataColumn).DataMemberBinding.Path.Path.ToString() == "[Rule_bitool]")
            {
                e.Cancel = true;
                // The alert is posted through ApplicationDispatcher and owned by the main window,
                // with its text looked up by message code.
                ApplicationDispatcher.Instance.Dispatch(() => { RadWindow.Alert(new DialogParameters { Content = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335"), Header = "Alert", Owner = Application.Current.MainWindow }); });
            }
        }

        private void grid_TPS_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A saved rule opens in its own tab, as a new one does.
            var viewmodel = (MainControlViewModel)this.DataContext;
            // Clicks that leave no RuleItem selected, such as on a header or an empty area, open
            // nothing.
            if (viewmodel != null && grid_TPS.SelectedItem is RuleItem)
            {
                viewmodel.AddToControl(grid_TPS.SelectedItem, false, null);
            }
        }

        private async void RadButton_DataRule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewmodel = (MainControlViewModel)this.DataContext;
                
                if (viewmodel != null)
                {
                    // Every new rule starts with the same Name, TaskName and style, and its
                    // description comes from the message collection.
                    RuleItem item = new RuleItem() { Name = "BIRule", TaskName = "RULE", Description = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV149").ToString(), StyleName = "DashboardHomeButton" };
                    viewmodel.AddToControl(item, false, null);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }
}
