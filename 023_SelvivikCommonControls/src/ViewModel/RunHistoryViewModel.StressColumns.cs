/*
 * Builds the result-grid columns for stress runs, along with the cell templates and the response
 * dialog behind them. UpdateColumnCollection reads the rows' run collections to decide which run
 * columns exist and how wide they are. For web-response runs it attaches a template from
 * CreateWebResponseTemplate, whose link passes that row's run entry to WebResponseInfoCommand on
 * the grid's DataContext. WebResponseInfoAction takes such a run entry and opens its responses in
 * a modal window. Templates are parsed from XAML text at run time, so their binding paths are only
 * resolved when the grid uses them.
 */
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.ViewModel.Stress;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;
using ColumnDefinition = Selvivik.Common.Controls.ColumnDefinition;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Builds the stress result-grid columns the same way as UpdateColumnCollectionStress does
        /// for Power BI stress runs: four fixed page columns, one column per run key (grouped by
        /// GroupName), then the editable Description column. No rows give no columns.
        /// </summary>
        private ObservableCollection<ColumnDefinition> UpdateColumnCollection(StressRunResultCollection collection, bool include)
        {
            ObservableCollection<ColumnDefinition> columns = new ObservableCollection<ColumnDefinition>();
            if (collection.Count == 0)
            {
                return columns;
            }

            // The first row whose run collection has any entries sets maxrunid to its highest
            // RunIndex; with no such row it is 0.
            var maxRunResult = collection.Select(c => c.RunCollection).FirstOrDefault(rc => rc.Count > 0);
            int maxrunid = maxRunResult == null ? 0 : maxRunResult.Max(r => (int)r.RunIndex);
            // Headers come from the first row holding the most run entries, so rows with fewer
            // entries can't fill the later columns. If every run collection is empty, no run
            // columns are added.
            int countOfRun = collection.Max(x => x.RunCollection.Count);
            RunInformationCollection firstRunResult = collection.Where(c => c.RunCollection.Count == countOfRun).Select(s => s.RunCollection).FirstOrDefault();

            // The fixed page columns bind into the DashboardModel of each row.
            columns.Add(new ColumnDefinition() { Header = "Id", DataMemberBinding = new Binding("DashboardModel.Id") });
            columns.Add(new ColumnDefinition() { Header = "Page Type", DataMemberBinding = new Binding("DashboardModel.Model_type") });
            columns.Add(new ColumnDefinition() { Header = "Page Path", DataMemberBinding = new Binding("DashboardModel.PagePath") });
            columns.Add(new ColumnDefinition() { Header = "Page", DataMemberBinding = new Binding("DashboardModel.PageName") });

            // The bindings use the position in this order, so every row's RunCollection is
            // expected in the same GroupId/GroupName order.
            firstRunResult = new RunInformationCollection(firstRunResult.OrderBy(r => r.GroupId).ThenBy(r => r.GroupName));
            for (int i = 0; i < firstRunResult.Count; i++)
            {
                // The binding uses the loop index i, so it points at the same position in every
                // row's run collection, even when an earlier web-response column was left out.
                var definition = new ColumnDefinition() { Header = firstRunResult[i].Key, ColumnGroupName = firstRunResult[i].GroupName, DataMemberBinding = new Binding(string.Format("RunCollection[{0}].Value", i)) };
                // Width follows the highest run index. Below 2 the second check wins and MinWidth
                // is 100; exactly 2 gives 80; 3 or more leaves the default. For example, maxrunid
                // 1 meets both checks, so 80 is replaced by 100.
                if (maxrunid < 3)
                    definition.MinWidth = 80;
                if (maxrunid < 2)
                    definition.MinWidth = 100;

                // Web-response columns are added only when include is true; they are made editable
                // and show a link instead of the value.
                if (firstRunResult[i].GroupType == eGroup.WebResponseDetails)
                {
                    if (include)
                    {
                        definition.IsReadOnly = false;
                        definition.CellDataTemplate = CreateWebResponseTemplate(i, firstRunResult[i].Key);
                        columns.Add(definition);
                    }
                }
                else
                {
                    columns.Add(definition);
                }
            }

            // Always appended last, even when there are no run columns.
            columns.Add(new ColumnDefinition() { Header = "Description", DataMemberBinding = new Binding("DashboardModel.Description"), MinWidth = 150, TextWrapping = TextWrapping.Wrap, MaxWidth = 200, MaxHeight = 50, CellDataTemplate = CreateEditDescriptionTemplate() });
            return columns;
        }

        /// <summary>
        /// A cell with a link that opens the web responses of run column <paramref name="index"/>
        /// through WebResponseInfoCommand, which gets that column's run information.
        /// </summary>
        private DataTemplate CreateWebResponseTemplate(int index, string key)
        {
            // The key is escaped because it sits inside a single-quoted XAML attribute, where an
            // unescaped quote or ampersand would stop the template from parsing. The index is
            // written into the binding path, so each template serves exactly one column.
            string baseTemplate = @"<DataTemplate
                      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                      xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'
                      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                            <TextBlock>
                            <Hyperlink Command='{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type telerik:GridViewDataControl}}, Path=DataContext.WebResponseInfoCommand}' CommandParameter='{Binding RunCollection[" + index + @"]}' ToolTip='" + System.Security.SecurityElement.Escape(key) + @"'>
                                 View Responses
                            </Hyperlink>
                          </TextBlock>
                        </DataTemplate>";
            // XamlReader relies on the namespace declarations above to resolve TextBlock,
            // Hyperlink and the telerik prefix.
            return (DataTemplate)System.Windows.Markup.XamlReader.Load(new MemoryStream(Encoding.UTF8.GetBytes(baseTemplate)));
        }

        /// <summary>
        /// A wrapping, editable text cell for the page description of the row.
        /// </summary>
        private DataTemplate CreateEditDescriptionTemplate()
        {
            // LostFocus writes the edited text back to DashboardModel.Description only when the
            // box loses focus, not on every keystroke; AcceptsReturn allows line breaks in the
            // description.
            string baseTemplate = @"<DataTemplate
                      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                            <TextBox Text='{Binding DashboardModel.Description, Mode=TwoWay, UpdateSourceTrigger=LostFocus}' TextWrapping='Wrap' AcceptsReturn='True' VerticalScrollBarVisibility='Auto' />
                        </DataTemplate>";
            return (DataTemplate)System.Windows.Markup.XamlReader.Load(new MemoryStream(Encoding.UTF8.GetBytes(baseTemplate)));
        }

        /// <summary>
        /// Shows the web responses a run column holds in its Tag: stress responses in the web
        /// response details view, any other list of responses in a plain grid.
        /// </summary>
        private void WebResponseInfoAction(object item)
        {
            try
            {
                // Only the two RunInformation types carry responses in Tag; any other item, or an
                // entry without a Tag, leaves responses null and nothing opens.
                object responses = item is RunInformation ? ((RunInformation)item).Tag
                    : item is Selvivik.CommonControls.Model.PowerBI.RunInformation ? ((Selvivik.CommonControls.Model.PowerBI.RunInformation)item).Tag : null;
                if (responses == null)
                {
                    return;
                }
                RadWindow win = new RadWindow();
                // Stress responses get the dedicated details view, backed by a new
                // WebResponseDetailsViewModel fed with the collection.
                if (responses is WebResponseModelCollection)
                {
                    WebResponseDetailsViewModel viewModel = new WebResponseDetailsViewModel(true);
                    viewModel.SetDataSource((WebResponseModelCollection)responses);
                    win.Content = new WebResponseDetailsView() { DataContext = viewModel };
                }
                else
                {
                    // Any other Tag is shown read-only; if it isn't enumerable, the grid gets a
                    // null source and stays empty.
                    win.Content = new DataGrid() { IsReadOnly = true, ItemsSource = responses as IEnumerable };
                }
                win.Header = "Web Response details";
                win.Height = 600;
                win.Width = 900;
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ResizeMode = ResizeMode.CanResize;
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                // Errors while building or showing the window are logged, not shown to the user.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
