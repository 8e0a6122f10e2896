/*
 * Lets the user pick Power BI workspaces or reports under one connection. On load, the
 * connection's children are fetched off the UI thread, but only when it has none yet, and then
 * bound to the tree. Expanding a node fetches that node's children the same way. Search loads
 * every workspace and its ProjectReport folders, then filters all Report nodes read so far by
 * name. OK builds Selected_List and closes the parent RadWindow. The Children lists act as the
 * cache, so a node that is already filled is never fetched again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// The Power BI search dialog: the connection's workspaces as a tree (their reports read when a
    /// workspace is expanded) and the reports found by name; the ticked workspaces and reports are
    /// Selected_List when OK closes it.
    /// </summary>
    public partial class PowerBi_Search : UserControl
    {
        private readonly BIModel _connection;
        private readonly UserandRoles _userRoles;

        public TPType TP_TYPE { get; private set; }
        public string Format { get; private set; }
        public List<BIModel> Selected_List { get; private set; }

        public PowerBi_Search(TPType tpType, BIModel connection, string format, UserandRoles userRoles)
        {
            InitializeComponent();
            TP_TYPE = tpType;
            Format = format;
            _connection = connection;
            _userRoles = userRoles;
            Selected_List = new List<BIModel>();
            // Loaded can fire again when the control re-enters the visual tree. The Children.Count
            // check in LoadWorkspaces keeps that from adding the workspaces twice.
            Loaded += async (s, e) => await LoadWorkspaces();
        }

        private async Task LoadWorkspaces()
        {
            if (_connection == null)
                return;
            try
            {
                radBusyIndicator.IsBusy = true;
                if (_connection.Children.Count == 0)
                {
                    List<BIModel> children = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(_connection, null, _userRoles));
                    if (children != null)
                        children.ForEach(c => { c.Parent = _connection; _connection.Children.Add(c); });
                }
                workspaceTree.ItemsSource = _connection.Children;
            }
            catch (Exception ex)
            {
                // A failed fetch is only logged, and the tree keeps whatever it already had. The
                // finally block still clears the busy indicator.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
            }
        }

        private static async Task LoadChildren(BIModel model, UserandRoles userRoles)
        {
            // Reports are leaves and are never fetched. A node whose fetch returned nothing stays
            // empty, so it is fetched again on the next expand or search.
            if (model.Children.Count > 0 || model.ModelType == BIModelType.Report)
                return;
            List<BIModel> children = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, null, userRoles));
            if (children != null)
                children.ForEach(c => { c.Parent = model; model.Children.Add(c); });
        }

        private async void Workspace_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from nested items too. OriginalSource is the item that actually
            // expanded, and its DataContext gives the node.
            BIModel model = (e.OriginalSource as TreeViewItem)?.DataContext as BIModel;
            if (model == null)
                return;
            try
            {
                await LoadChildren(model, _userRoles);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>Lists the reports of every workspace whose name holds the text (any case).</summary>
        private async void Search_Click(object sender, RoutedEventArgs e)
        {
            // Empty text matches every report, because IndexOf with an empty string returns 0.
            string text = searchText.Text ?? string.Empty;
            try
            {
                radBusyIndicator.IsBusy = true;
                // A workspace's reports are in its Reports folder.
                foreach (BIModel workspace in _connection.Children.ToList())
                {
                    await LoadChildren(workspace, _userRoles);
                    foreach (BIModel folder in workspace.Children.Where(f => f.ModelType == BIModelType.ProjectReport).ToList())
                        await LoadChildren(folder, _userRoles);
                }
                // The results include reports loaded earlier by expanding nodes, as well as those
                // loaded by this search.
                resultList.ItemsSource = new ObservableCollection<BIModel>(Reports(_connection)
                    .Where(r => (r.Name ?? string.Empty).IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
            }
        }

        /// <summary>The reports read so far under a connection or workspace, in its folders.</summary>
        private static IEnumerable<BIModel> Reports(BIModel model)
        {
            // Nodes are gathered through FindItem with each node's Children. Only Report nodes
            // pass, and a report whose folder was never fetched is not included.
            return model.Children.FindItem(c => c.Children).Where(r => r.ModelType == BIModelType.Report);
        }

        /// <summary>A ticked workspace is taken whole; otherwise its ticked reports are.</summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first means a second press of OK does not add the same items again.
            Selected_List.Clear();
            foreach (BIModel workspace in _connection.Children)
            {
                // A checked workspace is added by itself, without its reports, so nothing is
                // listed twice. For example, if workspace A is checked and its reports r1 and r2
                // are also checked, the list holds only A.
                if (workspace.IsChecked)
                    Selected_List.Add(workspace);
                else
                    Selected_List.AddRange(Reports(workspace).Where(r => r.IsChecked));
            }
            // When the control is not hosted in a RadWindow, Selected_List is still filled but
            // nothing closes.
            RadWindow window = this.ParentOfType<RadWindow>();
            if (window != null)
                window.Close();
        }
    }
}
