using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Saves the rule being edited (a new one when it has no id yet) and shows the view's
        /// rules again.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SaveRuleCommand
        {
            get
            {
                if (_SaveRuleCommand == null)
                {
                    _SaveRuleCommand = new Telerik.Windows.Controls.DelegateCommand(SaveRuleAction);
                }
                return _SaveRuleCommand;
            }
        }

        /// <summary>
        /// Shows the rule editor for a new rule on the chosen view, in place of its rules.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddNewRuleCommand
        {
            get
            {
                if (_AddNewRuleCommand == null)
                {
                    _AddNewRuleCommand = new Telerik.Windows.Controls.DelegateCommand(AddNewRuleAction);
                }
                return _AddNewRuleCommand;
            }
        }

        private void SaveRuleAction(object obj)
        {
            if (New_Rule.RuleId > 0)
            {
                DBHelper.UpdateRule(BIConnectionOne, New_Rule);
            }
            else
            {
                DBHelper.SaveNewRule(BIConnectionOne, New_Rule);
            }
            LoadRulesScreen(false);
            New_Rule_Visibility = Visibility.Collapsed;
            Rules_Grid_Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Loads the plan's test cases when none are loaded, its catalog views when asked to
        /// reload or none are loaded, and every view's rules, all selected; the view chosen stays
        /// chosen while it is listed.
        /// </summary>
        public void LoadRulesScreen(bool isReload)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading Views...");
                if (PreRunCollection == null || PreRunCollection.Count == 0)
                {
                    PreRunCollection = DBHelper.LoadCatalogs(TestPlan, TestPlan.BIModel);
                    OnPropertyChanged(() => PreRunCollection);
                }
                if (isReload || Catalog_Views.Count == 0)
                {
                    string ids = string.Join(",", PreRunCollection.Select(p => p.Id).ToList());
                    Catalog_Views = DBHelper.LoadCatalogViews(TestPlan, TestPlan.BIModel, ids);
                }
                foreach (Catalog_View view in Catalog_Views)
                {
                    view.CatalogRules = DBHelper.LoadCatalogRules(TestPlan, BIConnectionOne, view.ViewId);
                    view.CatalogRules.ForEach(r => r.C_View = view);
                    view.CatalogRules.ForEach(r => r.IsSelected = true);
                }
                if (Catalog_Selected_View == null || !Catalog_Views.Contains(Catalog_Selected_View))
                {
                    Catalog_Selected_View = Catalog_Views.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Reads the chosen view's sample rows of the plan's test cases again.
        /// </summary>
        public async void Load_View_Data_Refresh()
        {
            Catalog_View view = Catalog_Selected_View;
            if (view == null)
            {
                return;
            }
            string ids = PreRunCollection == null ? null : string.Join(",", PreRunCollection.Select(p => p.Id).ToList());
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            await Task.Run(() => DBHelper.Load_View_Sample_Data(TestPlan, TestPlan.BIModel, view, ids));
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Runs the edited rule's query for the first test case on the repository. The message
        /// gives the rows returned or the error; unless silent it is shown.
        /// </summary>
        public bool Test_Rule_Query(out string message, bool silent)
        {
            bool isValid = false;
            try
            {
                string query = New_Rule.RuleQuery;
                if (PreRunCollection != null && PreRunCollection.Count > 0)
                {
                    query = query.Replace("@tc_id", PreRunCollection[0].Id.ToString());
                    query = query.Replace("@testcase_id", PreRunCollection[0].Id.ToString());
                    query = query.Replace("@testcase_run_id", PreRunCollection[0].tc_run_id.ToString());
                }
                DataSet result = ExecuteQuery(TreeModelData.Instance.SelectedRepository, query);
                int rows = (result != null && result.Tables.Count > 0) ? result.Tables[0].Rows.Count : 0;
                message = string.Format("The query returned {0} rows.", rows);
                isValid = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                Logger4Net.WriteException(ex);
            }
            if (!silent)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message },
                    Header = "Test",
                    Owner = Application.Current.MainWindow
                });
            }
            return isValid;
        }

        /// <summary>
        /// Deletes the rule from the repository and from its view's rules.
        /// </summary>
        public void Delete_Rule(Catalog_Rule rule)
        {
            DBHelper.DeleteRule(BIConnectionOne, rule);
            if (rule.C_View != null)
            {
                rule.C_View.CatalogRules = rule.C_View.CatalogRules.Where(r => r != rule).ToList();
            }
        }
    }
}
