/*
 * Handles the scheduler view model's actions on BI connections: reloading them, removing one and
 * exporting one. The refresh runs its loads on a worker thread and sets the busy indicator before
 * them and clears it after. Removal and export catch any failure, then show a coded alert and log
 * the exception through the application dispatcher.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.Lib
{
    public partial class SchedulerViewModelBase
    {
        /// <summary>
        /// Reloads the BI connections and the catalog tree of the selected repository off the UI
        /// thread and drops the pooled browser drivers.
        /// </summary>
        public async void RefreshBIConnections()
        {
            // The indicator is set before the await, and it is cleared in finally so it goes off
            // even when a load throws.
            Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
            try
            {
                await Task.Run(() =>
                {
                    // The connections load before the tree of the same repository, and the drivers
                    // are dropped only after both; a failing load skips the rest.
                    TreeData.LoadBiConnections(TreeModelData.Instance.SelectedRepository, true);
                    TreeData.LoadTreeData(TreeModelData.Instance.SelectedRepository);
                    SeleniumDriverPoolManager.Instance.DisposeAllPools();
                });
            }
            catch (Exception ex)
            {
                // An async void method gives the caller no task to observe, so the exception is
                // caught here; it is only logged, with no message to the user.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Removes the connection from the repository, then from the tree; a failure shows 0xBIV338.
        /// </summary>
        public void RemoveConnectionFromDatabase(BIModel model)
        {
            try
            {
                // The repository removal runs first, so if it throws, the tree keeps the node.
                // Only a connection directly under the first root is taken off the tree; with no
                // root, FirstOrDefault gives null and the alert shows.
                TreeModelData.Instance.RemoveBiConnection(model);
                TreeData.Collection.FirstOrDefault().Children.Remove(model);
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV338").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// Writes the connection as JSON to a file the user picks; a failure shows 0xBIV443.
        /// </summary>
        public void Export_Connection(BIModel menu)
        {
            try
            {
                // The JSON is built before the dialog opens, so a model that cannot be serialized
                // shows the alert without any dialog.
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(menu);
                var dialog = new SaveFileDialog { FileName = menu.DisplayName, DefaultExt = ".json", Filter = "JSON (*.json)|*.json" };
                // ShowDialog returns a nullable bool; only an explicit true writes, so cancelling
                // writes nothing. WriteAllText replaces an existing file.
                if (dialog.ShowDialog() == true)
                {
                    File.WriteAllText(dialog.FileName, json);
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV443").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });
            }
        }
    }
}
