/*
 * Hosts a grid of data rules for the repository selected in the view model, with a reload button,
 * the same grouping block on the "[Rule_bitool]" column as the data-model view, and a button that
 * asks the view model to add a rule item to the control. Reloading swaps Rule_Models for the
 * result of DBManager.LoadAllRules.
 */
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using Selvivik.Data;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using System;

namespace Selvivik.Controls.Views
{
    public partial class DataRules_Views : UserControl, IView
    {
        #region Constructor

        public DataRules_Views()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        public IViewModel DataSource
        {
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion

        #region Public Method

        public void InitializeViewSource()
        {
            // Sets a MainControlViewModel, which RadButton_Click expects, whereas
            // RadButton_DataRule_Click casts DataContext to WelcomeTab1Viewmodel.
            this.DataContext = new MainControlViewModel(); ;
        }

        #endregion

        #region Public Methods

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        #endregion

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            // A null DataContext or a null Rule_Models skips the reload; otherwise the old list is
            // cleared and replaced with the rules loaded for SelectedRepository.
            var viewmodel = (MainControlViewModel)DataContext;
            if(viewmodel!= null && viewmodel.TreeData.Rule_Models != null)
            {
                viewmodel.TreeData.Rule_Models.Clear();
                viewmodel.TreeData.Rule_Models = DBManager.LoadAllRules(viewmodel.TreeData.SelectedRepository);
            }
        }

        private void grid_TPS_Grouping(object sender, Telerik.Windows.Controls.GridViewGroupingEventArgs e)
        {
            // Only placing a new group is checked; grouping on the column bound to "[Rule_bitool]"
            // is cancelled, and the 0xBIV335 message is shown as an alert owned by the main
            // window.
            if (e.Action == Telerik.Windows.Controls.GroupingEventAction.Place)
            {
                if ((((e.GroupDescriptor as Telerik.Windows.Controls.GridView.ColumnGroupDescriptor).Column as Telerik.Windows.Controls.GridViewDataColumn).DataMemberBinding.Path.Path.ToString()) == "[Rule_bitool]")
                {
                    e.Cancel = true;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                }
            }
        }

        private async void RadButton_DataRule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This handler needs DataContext to be a WelcomeTab1Viewmodel; any other non-null
                // type makes the cast throw, and the catch logs the exception.
                var viewmodel = (WelcomeTab1Viewmodel)this.DataContext;
                if(viewmodel != null)
                {
                    // Adds a RuleItem named BIRule with task RULE, a description read from message
                    // code 0xBIV149 and the DashboardHomeButton style, passing the trailing false
                    // and null as given.
                    viewmodel.AddToControl(new RuleItem()
                    {
                        Name = "BIRule",
                        TaskName = "RULE",
                        Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV149").ToString(),
                        StyleName = "DashboardHomeButton"
                    }, false, null);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed because an async void handler has no caller
                // to receive them.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
