/*
 * Backs a rule-editing window: it loads a rule from the current progress step's parameters, lets
 * the view remove columns, and on save builds an SQL query text around an xmltable call from the
 * rule's base XPath and its columns. The constructor reads the rule from the step and copies the
 * rule's settings back into the step's parameters. SaveAction writes the generated query into the
 * rule, stores the rule back into the step, raises the rule-save event and closes the hosting
 * RadWindow. CloseAction raises the same event and closes without rebuilding the query. Commands,
 * the busy model and the cancellation source are created lazily on first read.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Rules.ViewModel
{
    public partial class RuleBuilderViewModel : SchedulerViewModelBase
    {
        private DelegateCommand<object> _saveCommand;
        private bool _canDrag = true;
        private DelegateCommand<object> _RemoveItemCommand;
        private DelegateCommand<object> _CloseCommand;
        /// <summary>
        /// Starts as an empty rule so Rule_Item is not null after the parameterless constructor or
        /// an early return from the other one.
        /// </summary>
        private RuleItem _ruleitem = new RuleItem();
        private IsBusyModel _Is_busyModel;
        private ProgressBarItem _currentStep;
        private CancellationTokenSource _Task_Canceller;

        public RuleBuilderViewModel()
        {

        }

        public RuleBuilderViewModel(ProgressBarItem currenstep)
        {
            try
            {
                CurrentStep = currenstep;
                Is_BusyModel.SetBusyIndicator(true, "Loading rule data...");
                // On an early return the finally block still clears the busy indicator, and
                // Rule_Item keeps the field's empty default.
                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;
                // The as cast gives null when the stored value is missing or is not a RuleItem,
                // and then a fresh rule is used instead.
                Rule_Item = CurrentStep.Parameters.GetParameterValue(ConstantNames.RuleItem) as RuleItem ?? new RuleItem();
                if (Rule_Item != null)
                {
                    // Puts the rule's settings into the step's Settings parameter so readers of
                    // the step parameters see the same settings.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Rule_Item.Settings);

                }
                
                // A rule that is not new counts as already saved for this step.
                CurrentStep.IsSaved = !Rule_Item.IsNew;
                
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


        public DelegateCommand<object> SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand<object>(SaveAction);
                }
                return _saveCommand;
            }
        }

        public DelegateCommand<object> RemoveItemCommand
        {
            get
            {
                if (_RemoveItemCommand == null)
                {
                    _RemoveItemCommand = new DelegateCommand<object>(RemoveItemAction);
                }
                return _RemoveItemCommand;
            }
        }

        /// <summary>
        /// The cast runs outside the try, so a parameter that is not a RuleColumn throws unlogged;
        /// a null parameter passes the cast and is ignored.
        /// </summary>
        private void RemoveItemAction(object obj)
        {
            var item = (RuleColumn)obj;
            try
            {
                if (item != null)
                {
                    Rule_Item.Rule_Columns.Remove(item);

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public bool canDrag
        {
            get => _canDrag;
            set
            {
                _canDrag = value;
                OnPropertyChanged(() => canDrag);
            }
        }

        public DelegateCommand<object> CloseCommand
        {
            get
            {
                if (_CloseCommand == null)
                {
                    _CloseCommand = new DelegateCommand<object>(CloseAction);
                }
                return _CloseCommand;
            }
        }

        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged<IsBusyModel>(() => Is_BusyModel);
            }
        }

        public ProgressBarItem CurrentStep
        {
            get => _currentStep;
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        public RuleItem Rule_Item
        {
            get => _ruleitem;
            set
            {
                _ruleitem = value;
                OnPropertyChanged(() => Rule_Item);
            }
        }

        /// <summary>
        /// Created on first read; the setter replaces the source and raises a change notification.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        /// <summary>
        /// Expects the command parameter to be the view's UserControl; it walks up to the enclosing
        /// RadWindow and does nothing if there is none.
        /// </summary>
        private void CloseAction(object item)
        {
            try
            {
                var ruleScreen = ((System.Windows.Controls.UserControl)item).ParentOfType<RadWindow>();

                if (ruleScreen != null)
                {
                    // Sends the rule as it stands, with whatever query it already holds.
                    EventsHandler.RaiseOnRuleQuerySave(Rule_Item, new CommonEventArgs() { Data = Rule_Item });
                    ruleScreen.Owner = Application.Current.MainWindow;
                    ruleScreen.Close();

                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds one column definition per rule column; for example Relative_Path "a\b\", column
        /// xpath "c", type "Integer" and name "Qty" give "Qty Integer  PATH 'a/b/c' ,".
        /// </summary>
        private void SaveAction(object item)
        {
            var xpath_base = Rule_Item.Rule_XMLBasePath;
            var user_col = Rule_Item.Rule_Columns;
            string selectcollist = string.Empty;
            string coltype;
            foreach (var datarow in user_col)
            {
                var relativepath = datarow.Relative_Path;
                // Any datatype other than exactly "Integer", compared case-sensitively, is mapped
                // to text.
                coltype = " text";
                if (datarow.Rule_Datatype == "Integer")
                {
                    coltype = " Integer ";
                } var final_colpath = relativepath + datarow.Rule_Column_xpath;
                // Backslashes become forward slashes, and slashes at either end are removed.
                final_colpath = final_colpath.Replace('\\', '/').Trim(new char[] { '/' });
                // Single quotes are doubled so the path stays inside the SQL string literal.
                final_colpath = final_colpath.ToString().TrimEnd(Environment.NewLine.ToCharArray()); var final_selectcols = datarow.Rule_Column_Name + coltype + " PATH '" + final_colpath.Replace("'", "''") + "' ,";
                // Each definition is preceded by a newline, so the list begins with a newline
                // rather than a comma.
                final_selectcols = final_selectcols.ToString().TrimEnd(Environment.NewLine.ToCharArray()); selectcollist = selectcollist + Environment.NewLine + final_selectcols;
            }
            // Because the list starts with a newline, this strips only the trailing comma of the
            // last definition; with no columns the list stays empty.
            selectcollist = selectcollist.Trim(new char[] { ',' });
            // Only BASEXMLPATH and SELECT_COLUMNS are filled here; TESTPLAN_ID, MAIN_COLUMN_NAME
            // and CONDITION stay as placeholders in the stored query.
            string queryTemplate = @"select ds.* from (select * from T_METADATA_OBJ where TP_ID = {TESTPLAN_ID}), 
       xmltable(
        '{BASEXMLPATH}'
        passing {MAIN_COLUMN_NAME}
        columns
           {SELECT_COLUMNS}
      ) 
      as Ds 
      {CONDITION}";

            // A null base path becomes empty, and its quotes are doubled for the SQL literal.
            queryTemplate = queryTemplate.Replace("{BASEXMLPATH}", (xpath_base ?? string.Empty).Replace("'", "''"));
            queryTemplate = queryTemplate.Replace("{SELECT_COLUMNS}", selectcollist);

            Rule_Item.Rule_Query = queryTemplate;

            // Stores the updated rule under the RuleItem parameter so the step holds the new
            // query.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.RuleItem, Rule_Item);

            try
            {
                // Same window lookup, event and close as CloseAction, now with the rebuilt query
                // in the rule.
                var ruleScreen = ((System.Windows.Controls.UserControl)item).ParentOfType<RadWindow>();

                if (ruleScreen != null)
                {
                    EventsHandler.RaiseOnRuleQuerySave(Rule_Item, new CommonEventArgs() { Data = Rule_Item });
                    ruleScreen.Owner = Application.Current.MainWindow;
                    ruleScreen.Close();

                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
