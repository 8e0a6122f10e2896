/*
 * Code-behind for the rules screen. Each handler takes the BICrossEnvironmentViewModel from
 * DataContext and forwards to it, either by calling its methods and commands or by editing its
 * New_Rule and the two visibility properties that swap the rule editor with the rules grid. Tab
 * index 3 holds the editor. The tab handler replaces New_Rule on every selection change and seeds
 * it only on that tab, so the edit and save handlers switch tabs in a set order around their own
 * writes. Grid columns bound to a path containing "_json" get a hyperlink cell template built in
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.ViewModel;
using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.Views
{
    public partial class RulesView
    {
        public RulesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wired to both Checked and Unchecked, so the check box sets IsSelected on every rule in
        /// Gridctrl's items to its own new state, selecting or clearing them all at once.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var viewModel = (BICrossEnvironmentViewModel)DataContext;
            if (viewModel == null)
                return;

            IEnumerable<Catalog_Rule> rules = Gridctrl.Items.Cast<Catalog_Rule>();
            bool isChecked = ((System.Windows.Controls.CheckBox)sender).IsChecked.Value;
            foreach (Catalog_Rule rule in rules)
            {
                rule.IsSelected = isChecked;
            }
        }

        private void grd_src_views_RowLoaded(object sender, RowLoadedEventArgs e)
        {
        }

        /// <summary>
        /// Clears any grouping each time a grid with at least one column starts loading data. A
        /// grid with no columns yet is left as it is, and any exception is ignored.
        /// </summary>
        private void grid_Details_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            try
            {
                var grid = (RadGridView)sender;
                if (grid != null && grid.Columns.Count > 0)
                {
                    grid.GroupDescriptors.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards to LoadRulesScreen(true). Any failure is swallowed, so a failed click shows
        /// nothing.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                if (viewModel != null)
                {
                    viewModel.LoadRulesScreen(true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only columns whose bound path contains "_json", such as a path named result_json, get
        /// the link template. All other columns keep the grid's default cell.
        /// </summary>
        private void RadGridView_AutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
        {
            var column = (GridViewDataColumn)e.Column;
            Binding binding = column.DataMemberBinding;
            if (binding.Path.Path.Contains("_json"))
            {
                column.CellTemplate = Create_Template_Json(binding.Path.Path);
            }
        }

        /// <summary>
        /// Builds each cell as TextBlock &gt; Hyperlink &gt; TextBlock, because a Hyperlink is
        /// inline content and needs a TextBlock to host it.
        /// </summary>
        private DataTemplate Create_Template_Json(string path)
        {
            var textFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            // The "[path]" form binds through the row's indexer, so for path result_json the
            // binding reads row["result_json"]. The shown text passes through the converter with
            // parameter "Text", while the tooltip and command parameter get the raw value.
            textFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new Binding(string.Format("[{0}]", path))
            {
                Converter = new PowerBIControlsVisibilityConverter(),
                ConverterParameter = "Text"
            });

            var linkFactory = new FrameworkElementFactory(typeof(Hyperlink));
            linkFactory.SetBinding(FrameworkContentElement.ToolTipProperty, new Binding(string.Format("[{0}]", path)));

            // The command is set as a fixed value, read once when the column is generated, not
            // bound. If DataContext is null at that moment, the links carry no command, and a
            // later DataContext does not add one.
            var viewModel = (BICrossEnvironmentViewModel)DataContext;
            if (viewModel != null)
            {
                linkFactory.SetValue(Hyperlink.CommandProperty, viewModel.ViewJsonDataCommand);
            }

            linkFactory.SetBinding(Hyperlink.CommandParameterProperty, new Binding(string.Format("[{0}]", path)));
            linkFactory.AppendChild(textFactory);

            var rootFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            rootFactory.AppendChild(linkFactory);

            var template = new DataTemplate();
            template.VisualTree = rootFactory;
            // Sealing makes the template read-only before the grid uses it.
            template.Seal();
            return template;
        }

        /// <summary>
        /// Reloads the view data through the view model; errors are ignored.
        /// </summary>
        private void RadButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                if (viewModel != null)
                {
                    viewModel.Load_View_Data_Refresh();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on every edit and copies the editor's ScriptText into New_Rule.RuleQuery, so save
        /// and test use the typed query. With no view model or editor, the resulting exception is
        /// only logged.
        /// </summary>
        private void txtSource_TextChanged(object sender, EventArgs e)
        {
            try
            {
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                var editor = sender as MvvmTextEditor;
                viewModel.New_Rule.RuleQuery = editor.ScriptText;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void Test_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                string message = string.Empty;
                if (viewModel != null)
                {
                    // The out message filled by the test is discarded here.
                    viewModel.Test_Rule_Query(out message, false);
                }
            }
            catch (Exception)
            {
            }
        }

        private void Report_Name_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Switching to the editor tab comes first. The tab handler replaces New_Rule with
                // a freshly seeded rule on each selection change, so copying the fields afterwards
                // keeps the chosen rule's values instead of the seeded ones.
                Tabcontrol.SelectedIndex = 3;
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                var button = sender as RadButton;
                var rule = button.CommandParameter as Catalog_Rule;

                // A new Catalog_Rule receives copies of the six fields, so edits in the form
                // change this copy and not the row object shown in the grid.
                viewModel.New_Rule = new Catalog_Rule();
                viewModel.New_Rule.RuleId = rule.RuleId;
                viewModel.New_Rule.RuleName = rule.RuleName;
                viewModel.New_Rule.RuleQuery = rule.RuleQuery;
                viewModel.New_Rule.TotalQuery = rule.TotalQuery;
                viewModel.New_Rule.RuleDesc = rule.RuleDesc;
                viewModel.New_Rule.ColumnId = rule.ColumnId;
                viewModel.New_Rule_Visibility = Visibility.Visible;
                viewModel.Rules_Grid_Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void Report_Name_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Asks before anything else, so a declined prompt leaves the view model untouched.
                // The rule to delete is the one held in the clicked button's CommandParameter.
                bool confirmed = RadWindowConfirmation.Confirm("Are you sure you want to delete?");
                if (!confirmed)
                    return;

                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                var button = sender as RadButton;
                var rule = button.CommandParameter as Catalog_Rule;
                viewModel.Delete_Rule(rule);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void btn_cancel_click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                // Discards the edited copy and swaps the editor back out for the rules grid,
                // without changing tabs.
                viewModel.New_Rule = new Catalog_Rule();
                viewModel.New_Rule_Visibility = Visibility.Collapsed;
                viewModel.Rules_Grid_Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void btn_New_Rule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                // If the editor tab is already selected, setting index 3 raises no selection
                // change, so on that path the command's rule is not reseeded.
                viewModel.AddNewRuleCommand.Execute(null);
                // The editor is on the rule tab; selecting it seeds the new rule (its query, its
                // count and its column) through the tab handler.
                Tabcontrol.SelectedIndex = 3;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void btn_Rule_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as RadButton;
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                // Saves first, then moves to tab 1. That tab change runs the tab handler, which
                // resets New_Rule to an empty rule because the index is not 3.
                viewModel.SaveRuleCommand.Execute(button.CommandParameter);
                Tabcontrol.SelectedIndex = 1;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void radTabControl_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            try
            {
                var viewModel = (BICrossEnvironmentViewModel)DataContext;
                // Every selection change, on any tab, starts from a blank rule; only index 3 goes
                // on to seed it.
                viewModel.New_Rule = new Catalog_Rule();
                if (Tabcontrol.SelectedIndex == 3)
                {
                    // Tableau views name the test case column tc_id; other platforms use
                    // testcase_id. The rule's query and its count of the view's rows (the total the
                    // run compares the rule's rows with) keep the @testcase_id and
                    // @testcase_run_id parameters.
                    if (viewModel.TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        viewModel.New_Rule.RuleQuery = "Select * from " + viewModel.Catalog_Selected_View.ViewName + " where tc_id=@testcase_id and testcase_run_id=@testcase_run_id";
                        viewModel.New_Rule.TotalQuery = "Select count(*) from " + viewModel.Catalog_Selected_View.ViewName + " where tc_id=@testcase_id and testcase_run_id=@testcase_run_id";
                    }
                    else
                    {
                        // For a view named sales_v this gives "Select * from sales_v where
                        // testcase_id=@testcase_id and testcase_run_id=@testcase_run_id", and
                        // TotalQuery is the same with count(*). The view name is joined in as it
                        // stands.
                        viewModel.New_Rule.RuleQuery = "Select * from " + viewModel.Catalog_Selected_View.ViewName + " where testcase_id=@testcase_id and testcase_run_id=@testcase_run_id";
                        viewModel.New_Rule.TotalQuery = "Select count(*) from " + viewModel.Catalog_Selected_View.ViewName + " where testcase_id=@testcase_id and testcase_run_id=@testcase_run_id";
                    }
                    // A rule stands on a column of its view (the first unless another is chosen).
                    viewModel.New_Rule.ColumnId = viewModel.Catalog_Selected_View.View_Column_Settings.Select(c => c.Id).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
