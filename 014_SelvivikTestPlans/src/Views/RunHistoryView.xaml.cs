/*
 * Provides the code-behind for a run-history screen built on Telerik grids, with a
 * BICrossEnvironmentViewModel as its DataContext. User actions on hyperlinks, the breadcrumb and
 * the report combo box are turned into view-model calls. The details grid is kept grouped by the
 * Benchmark_User column: every data load regroups it, and the grouping handler blocks that group
 * from being removed. Validation cells are colour-coded by their text and their column position.
 * Columns whose names contain "_json" get hyperlink templates built in code, and a separate dialog
 * shows a side-by-side diff of a run's pre-run and post-run catalog JSON.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.TestPlans.ViewModel;
using DiffPlex;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using DiffPlex.Wpf.Controls;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunHistoryView.xaml
    /// </summary>
    public partial class RunHistoryView : UserControl
    {
        #region constructors
        public RunHistoryView()
        {
            InitializeComponent();
        }
        #endregion constructors

        #region Events
        /// <summary>
        /// Cancels the removal of the Benchmark_User group and shows an alert whose text is looked
        /// up by message code. The alert is dispatched rather than shown inline, so it runs after
        /// the grouping event returns. Other grouping actions and other columns pass through
        /// unchanged.
        /// </summary>
        private void grid_Data_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            if (e.Action == GroupingEventAction.Remove && ((ColumnGroupDescriptor)e.GroupDescriptor).Column.UniqueName.ToString() == "Benchmark_User")
            {
                e.Cancel = true;
                ApplicationDispatcher.Instance.Dispatch(() =>

                {
                    TextBlock txt = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335").ToString() };
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = txt,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }

        }
    
        /// <summary>
        /// Runs only when the DataContext is set. It regroups the grid by Benchmark_User on each
        /// load and hides that column, so the user sees the value only as group headers.
        /// </summary>
        private void grid_Details_DataLoading(object sender, Telerik.Windows.Controls.GridView.GridViewDataLoadingEventArgs e)
        {
           
            var viewModel = (BICrossEnvironmentViewModel)DataContext;
            if (viewModel != null)
            {
                
                var grid = (RadGridView)sender;
                foreach (GridViewDataColumn column in grid.Columns)
                {
                    // Resets visibility first, so a column hidden by an earlier load is shown
                    // again before the grouping column is hidden once more.
                    column.IsVisible = true;
                }
                if (grid.Columns.Count > 0)
                {
                    // The descriptors are cleared just before this, so the Contains check finds
                    // nothing and exactly one Benchmark_User group is present afterwards. Once the
                    // grid has any columns, a column with that unique name is expected to exist.
                    grid.GroupDescriptors.Clear();
                    ColumnGroupDescriptor groupDescriptor = new ColumnGroupDescriptor
                    {
                        Column = grid.Columns["Benchmark_User"]
                    };

                    if (!grid.GroupDescriptors.Contains(groupDescriptor))
                        grid.GroupDescriptors.Add(groupDescriptor);

                    grid.Columns["Benchmark_User"].IsVisible=false;
                }
            }
           

        }

        private void grd_src_views_RowLoaded(object sender, Telerik.Windows.Controls.GridView.RowLoadedEventArgs e)
        {
            
        }

        /// <summary>
        /// Validation grid Cell Loaded - highlights benchmark, result and report header cells and rows marked as different
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgTableValidation_CellLoaded(object sender, Telerik.Windows.Controls.GridView.CellEventArgs e)
        {


            try
            {
                if (!(e.Cell is GridViewCell cell)) return;
                // Clears any style left from an earlier load, so a cell whose value changes does
                // not stay red.
                cell.ClearValue(FrameworkElement.StyleProperty);
                if (cell.Value != null)
                {
                    // Case-insensitive match: "Benchmark run" or "Test RESULT" get the red style.
                    // This check does not return, so the triple colouring below still applies.
                    if (cell.Value.ToString().ToLower().StartsWith("benchmark") || cell.Value.ToString().ToLower().Contains("result"))
                    {
                        e.Cell.Style = (Style)this.Resources["RedColorCellStyle"];
                    }
                }
                if(cell.Value != null)
                {
                    // Source and target report header cells return early and skip the
                    // column-triple colouring.
                    if (cell.Value.ToString().ToUpper().StartsWith("SOURCE REPORT") || cell.Value.ToString().ToUpper().Contains("TARGET REPORT"))
                    {
                        e.Cell.Style = (Style)this.Resources["RedColorCellStyle"];
                        return;
                    }
                }
                // Columns are treated as triples, where the third column of each triple
                // (DisplayIndex 2, 5, 8, …) holds a marker. For a "D" at index 5, the cells at 5,
                // 4 and 3 turn red. Any other value clears the foreground on the same three cells.
                if (cell.Column.DisplayIndex % 3 == 2 && cell.Value != null && cell.Value.ToString().Equals("D"))
                {
                    cell.Foreground = Brushes.Red;
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].Foreground = Brushes.Red;
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].Foreground = Brushes.Red;
                }
                else if (cell.Column.DisplayIndex % 3 == 2)
                {
                    cell.ClearValue(Control.ForegroundProperty);
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].ClearValue(Control.ForegroundProperty);
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].ClearValue(Control.ForegroundProperty);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            
        }

        
        private void Bread_Crumb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                // Passes the hyperlink's CommandParameter to the view model as a string.
                viewModel.Bread_Crumb_Click((sender as Hyperlink).CommandParameter.ToString());

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        #endregion events

        #region Event Handlers
        private void Open_Click_Action_RH(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keeps the report combo box in step with the clicked run, opens the run in the
                // view model, then switches to the first results tab.
                EnvRunModel envRunModel = (EnvRunModel)(sender as Hyperlink).CommandParameter;
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                Combobox_ReportDrpdwn.SelectedItem = envRunModel;
                viewModel.OpenAction_RH(envRunModel);
                results_tab_Control.SelectedIndex = 0;
            }
            catch (Exception ex)
            {

            }

        }

        private void Open_Click_Action_Json(object sender, RoutedEventArgs e)
        {
            try
            {
                EnvRunModel envRunModel = (EnvRunModel)(sender as Hyperlink).CommandParameter;
                RadWindow win = new RadWindow();
                DiffViewer viewer = new DiffViewer();
                
                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                // Decodes each run's catalog bytes with the system default encoding and indents
                // the JSON. The pre-run data is shown as the old side of the diff and the post-run
                // data as the new side.
                String after = JsonFormatting.Ident(Encoding.Default.GetString(envRunModel.PreRunModel.CatalogXML_data));
                String before = JsonFormatting.Ident(Encoding.Default.GetString(envRunModel.PostRunModel.CatalogXML_data));
                viewer.OldText = after;
                viewer.NewText = before;
                viewer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f3f3f4"));
                win.Content = viewer;
                win.Height = 520;
                win.Width = 650;
                win.ResizeMode = ResizeMode.CanResizeWithGrip;
                win.Header = "Json Differences";
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The window is modal and centred on the main window. Errors while decoding or
                // showing it are logged.
                win.ShowDialog();

               

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        private void RadComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // A null selection, such as a cleared combo box, opens nothing.
                EnvRunModel envRunModel = (EnvRunModel)((sender as RadComboBox).SelectedItem);
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                if (envRunModel != null)
                {
                    viewModel.OpenAction_RH(envRunModel);
                }
            }
            catch (Exception ex) { }

        }

        private void dgTableValidation_DataLoaded(object sender, EventArgs e)
        {

     
        }
        
        /// <summary>
        /// Generate the current of GridView dynamically based on the columns
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadGridView_AutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
        {
            var _currColumn = (GridViewDataColumn)e.Column;

            var currBinding = _currColumn.DataMemberBinding;
            if (currBinding.Path.Path.Contains("_json"))
            {
                _currColumn.CellTemplate = Create_Template_Json(currBinding.Path.Path);
            }

        }


        /// <summary>
        /// Builds, in code, a cell template made of a TextBlock that hosts a Hyperlink, which in
        /// turn wraps a TextBlock. Every binding uses an indexer path, so a column "config_json"
        /// binds to "[config_json]" on the row item. The displayed text passes through
        /// PowerBIControlsVisibilityConverter with the parameter "Text", while the tooltip and
        /// command parameter receive the raw value.
        /// </summary>
        private DataTemplate Create_Template_Json(string path)
        {
            FrameworkElementFactory faf = new FrameworkElementFactory(typeof(TextBlock));

            faf.SetBinding(TextBlock.TextProperty, new Binding(String.Format("[{0}]", path))
            {
                Converter = new PowerBIControlsVisibilityConverter(),
                ConverterParameter = "Text"
            });

            FrameworkElementFactory hl = new FrameworkElementFactory(typeof(Hyperlink));
            hl.SetBinding(Hyperlink.ToolTipProperty, new Binding(String.Format("[{0}]", path)));
               
            // The command is read from the DataContext once, when the template is built. If the
            // DataContext is null at that moment, the hyperlinks have no command.
            var viewModel = (BICrossEnvironmentViewModel)this.DataContext;
            if(viewModel != null)
            {
                hl.SetValue(Hyperlink.CommandProperty, viewModel.ViewJsonDataCommand);
            }
            hl.SetBinding(Hyperlink.CommandParameterProperty, new Binding(String.Format( "[{0}]", path)));
          
            hl.AppendChild(faf);

           

            // Hyperlink is an inline element, so it is placed inside an outer TextBlock to be
            // hosted. Seal then makes the template read-only before it is handed to the column.
            FrameworkElementFactory tb = new FrameworkElementFactory(typeof(TextBlock));
            tb.AppendChild(hl);
            DataTemplate dt = new DataTemplate();
            dt.VisualTree = tb;
            dt.Seal();

            return dt;
        }

        /// <summary>
        /// Returns a Button template whose element name is propertyName plus "_TextBlock", with the
        /// fixed content "Test" and the view model's BenchmarkCommand. The DataContext must already
        /// be set, because its command is read right away.
        /// </summary>
        public DataTemplate GenerateCellTemplate(string propertyName)
        {
            BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
            DataTemplate textColumn = new DataTemplate();
            string uniqueID = String.Format("{0}_TextBlock", propertyName);
            
            var textblockfactory = new FrameworkElementFactory(typeof(Button), uniqueID);
         
            textblockfactory.SetValue(ContentControl.ContentProperty, "Test");
            textblockfactory.SetValue(Button.CommandProperty,viewModel.BenchmarkCommand);
            
         

            textColumn.VisualTree = textblockfactory;
            textColumn.Seal();
            return textColumn;
        }
#endregion conditional template
        #region Global Methods/Functions

        /// <summary>
        /// Builds a row-details template by parsing a XAML string at run time. ShowColumn is
        /// spliced into a single-quoted ToolTip attribute, so text containing a quote or XAML
        /// markup stops the parse. The Hyperlink finds ViewJsonDataCommand on the DataContext of
        /// the nearest GridViewDataControl and passes the Button named test345 as its parameter.
        /// That Button's own CommandParameter is bound to the row item.
        /// </summary>
        private DataTemplate CreateWebResponseTextTemplate(string ShowColumn)
        {
            string str = @"<DataTemplate x:Key='RowDetailsTemplate'
                      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                      xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'
                      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
                       xmlns:commonControls=""clr-namespace:Selvivik.CommonControls.Converter;assembly=Selvivik.TestPlans.BICrossEnvironment"">
                    <DataTemplate.Resources>
                        <commonControls:PowerBIControlsVisibilityConverter x:Key=""PowerBIControlsVisibilityConverter""/>
                    </DataTemplate.Resources>
                         <StackPanel>
                        <Button  x:Name='test345' CommandParameter ='{Binding }' ToolTip='" + ShowColumn + @"' >  View Text </Button>

                            <TextBlock>
                            <Hyperlink Command='{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type telerik:GridViewDataControl}}, Path=DataContext.ViewJsonDataCommand}'
                                CommandParameter ='{Binding ElementName=test345}' >View
                            </Hyperlink>
                          </TextBlock> </StackPanel>
                        </DataTemplate>";
            // XamlReader.Load reads from a stream, so the markup is first encoded as UTF-8 bytes.
            UTF8Encoding utf8 = new UTF8Encoding();
            Byte[] yourByteArray = utf8.GetBytes(str.ToString());
            MemoryStream yourMemoryStream = new MemoryStream(yourByteArray);
            DataTemplate vtemplate = (DataTemplate)XamlReader.Load(yourMemoryStream);

            return vtemplate;
        }

        #endregion Global Methods/Functions
    }


}
