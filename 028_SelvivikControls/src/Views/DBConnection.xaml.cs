/*
 * Code-behind for a user control that lists database connections from a DBConnectionsViewModel
 * held in DataContext. Typing in the search box rebuilds TreeData.DB_Collection_List from the
 * children of the first DB_Collection entry. It then narrows that list by a case-insensitive match
 * on name, user name or connection type. Grouping the grid by the connection-type column is
 * cancelled and an alert is shown instead. Through IView a host can set or create the view model,
 * and SetCurrentStep does nothing here.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Selvivik.Entities;
using Selvivik.Controls.ViewModel;
using Selvivik.Data;
using System.Windows.Controls.Primitives;
using Selvivik.Common.Logging;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for DBConnection.xaml
    /// </summary>
    public partial class DBConnections : UserControl, IView
    {
        public DBConnections()
        {
            InitializeComponent();
        }

        #region Handlers

        /// <summary>
        /// Each keystroke restarts from the full child list rather than filtering the previous
        /// result, so deleting characters widens the match again.
        /// </summary>
        private void searchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            DBConnectionsViewModel viewModel = (DBConnectionsViewModel)DataContext;
            if (viewModel != null)
            {
                Telerik.Windows.Controls.RadWatermarkTextBox rwt = ((Telerik.Windows.Controls.RadWatermarkTextBox)sender);
                // The raw search text is stored on the tree data before the list is rebuilt.
                viewModel.TreeData.TP_Searchtext = rwt.CurrentText;
                if (viewModel.TreeData.Collection != null)
                {
                    viewModel.TreeData.DB_Collection_List.Clear();
                    DBModelCollection dbModelCollection = viewModel.TreeData.DB_Collection[0].Children;
                    viewModel.TreeData.DB_Collection_List = new DBModelCollection(dbModelCollection);
                }

                // With empty text the unfiltered copy made above stays in place. Both sides are
                // lowered before Contains, so text "SQL" keeps an entry named "MySql_Prod".
                if (!string.IsNullOrEmpty(rwt.CurrentText))
                {
                    viewModel.TreeData.DB_Collection_List = new DBModelCollection(viewModel.TreeData.DB_Collection_List.Where(a => a.Name.ToLower().Contains(rwt.CurrentText.ToLower().ToString()) || a.UserName.ToLower().Contains(rwt.CurrentText.ToLower().ToString()) || a.DBType_Connection.ToString().ToLower().Contains(rwt.CurrentText.ToLower().ToString())));
                }
            }
        }

        /// <summary>
        /// Only a Place action, which adds a group, is checked. The path compared is the column's
        /// binding path, written in indexer form.
        /// </summary>
        private void grid_TPS_Grouping(object sender, Telerik.Windows.Controls.GridViewGroupingEventArgs e)
        {
            if (e.Action == Telerik.Windows.Controls.GroupingEventAction.Place)
            {
                string path = ((e.GroupDescriptor as Telerik.Windows.Controls.GridView.ColumnGroupDescriptor).Column as Telerik.Windows.Controls.GridViewDataColumn).DataMemberBinding.Path.Path.ToString();
                if (path == "[DBType_Connection]")
                {
                    // Setting Cancel keeps the grouping from being applied. The alert is queued
                    // through the application dispatcher, owned by the main window, and its text
                    // is looked up by message code.
                    e.Cancel = true;
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => {
                        Telerik.Windows.Controls.RadWindow.Alert(
                        new Telerik.Windows.Controls.DialogParameters()
                        {
                            Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335"),
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                }
            }
        }
        #endregion

        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                return (IViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            this.DataContext = new DBConnectionsViewModel();
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        #endregion

    }
}
