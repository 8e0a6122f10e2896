/*
 * Code-behind for a Telerik-based user control that shows the results of one run and lets the user
 * open the queries behind them. The two-argument constructor builds a RunResultsViewModel from the
 * run model and test plan and makes it the DataContext. Two CellLoaded handlers recolor grid cells
 * as they load, based on each cell's text. Five button handlers read a query string from the view
 * model's SelectedRun_Model and pass it to ViewXml, which shows it in a modal window owned by the
 * main window. Each handler catches its own exceptions and logs them through Logger4Net instead of
 * letting them reach the UI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Selvivik.Lib;
using Selvivik.Common;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;
using Telerik.Windows.Controls.GridView;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using Selvivik.Common.Logging;

namespace Selvivik.TestPlans.PowerBIRTP.Views
{
    /// <summary>
    /// Interaction logic for RunResultView.xaml
    /// </summary>
    public partial class RunResultView : UserControl
    {
        /// <summary>
        /// Only the two-argument constructor sets this, so after the parameterless constructor it
        /// stays null and every button handler does nothing.
        /// </summary>
        private RunResultsViewModel _viewModel;        
                
        public RunResultView(Selvivik.CommonControls.Model.PowerBI.PBITestCaseBaseRunModel run_model,TestPlan testplan)
        {
            this.InitializeComponent();
            // The view model is created before it becomes the DataContext, so bindings in the XAML
            // resolve against a ready object.
            this._viewModel =new RunResultsViewModel(run_model, testplan);
            this.DataContext = this._viewModel;
        }
        
        /// <summary>
        /// Colors the table validation grid. A benchmark result message that does not report a
        /// variance match gets the red style. Otherwise, in every third column, a "D" value turns
        /// that cell and the two cells to its left red.
        /// </summary>
        private void dgTableValidation_CellLoaded(object sender, CellEventArgs e)
        {
            try
            {
                GridViewCell cell = e.Cell as GridViewCell;
                if (cell == null)
                    return;
                // Foreground and style are reset first so coloring from an earlier value does not
                // carry over when the cell is loaded again.
                cell.Foreground = Brushes.Black;
                cell.ClearValue(FrameworkElement.StyleProperty);
                // The test is case-insensitive: "Benchmark Result: Data matched with variance"
                // keeps the default look, while any other text that starts with "benchmark" and
                // contains "result" is styled red.
                if (cell.Value != null && cell.Value.ToString().ToLower().StartsWith("benchmark") && cell.Value.ToString().ToLower().Contains("result"))
                {
                    if (!cell.Value.ToString().ToLower().Contains("data matched with variance"))
                    {
                        e.Cell.Style = (Style)this.Resources["RedColorCellStyle"];
                    }
                }
                else if (cell.Column.DisplayIndex % 3 == 2)
                {
                    if (cell.Value != null && cell.Value.ToString().Equals("D"))
                    {
                        cell.Foreground = Brushes.Red;
                        e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].Foreground = Brushes.Red;
                        e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].Foreground = Brushes.Red;
                    }
                }                
            }
            catch (Exception exception)
            {
                // A failure is logged and the cell keeps whatever coloring was already applied;
                // other cells still load.
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Colors the matched rows grid by outcome. Only cells whose content is a TextBlock are
        /// touched. The text is trimmed and compared case-insensitively, so " PASS " turns green,
        /// "fail" turns red, and everything else, including empty text, is set back to black.
        /// </summary>
        private void dgMatchedRows_CellLoaded(object sender, CellEventArgs cellarg)
        {
            try { 
            if (cellarg !=null && cellarg.Cell!=null && cellarg.Cell.Content!=null && cellarg.Cell.Content is TextBlock)
                {
                    string data = ((TextBlock)cellarg.Cell.Content).Text; 
                    if(!string.IsNullOrEmpty(data) && data.ToLower().Trim().Equals("pass"))
                    {
                        cellarg.Cell.Foreground = new SolidColorBrush(Colors.Green);
                    }
                    else if (!string.IsNullOrEmpty(data) && data.ToLower().Trim().Equals("fail"))
                    {
                        cellarg.Cell.Foreground = Brushes.Red;
                    }
                    else
                    {
                        cellarg.Cell.Foreground = new SolidColorBrush(Colors.Black);
                    }
                }
            
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Leaves _viewModel null, so the button handlers return without showing anything.
        /// </summary>
        public RunResultView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Shows text modally. When isText is true, the text goes into a wrapping 800x600 TextBox
        /// inside an 850x640 non-resizable RadWindow. When it is false, the text is parsed as XML
        /// and shown in a ViewSchemaWindow. Both windows are centered on the application's main
        /// window.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                // The window and scroll viewer are created before the branch so the XML path can
                // reuse them for its plain-text fallback.
                ScrollViewer scrollviewer = new ScrollViewer();
                RadWindow window = new RadWindow();
                window.Header = header;
                window.Height = 640;
                window.Width = 850;
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.NoResize;
                if (isText)
                {
                    TextBox objquery = new TextBox { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                    objquery.Height = 600;
                    objquery.Width = 800;
                    scrollviewer.Content = objquery;
                    window.Content = scrollviewer;
                    window.ShowDialog();
                }                    
                else
                {
                    try
                    {
                        // LoadXml throws on malformed input, which sends control to the catch
                        // below.
                        XmlDocument xdoc = new XmlDocument();
                        xdoc.LoadXml(xml);
                        ViewSchemaWindow xdw = new ViewSchemaWindow();
                        xdw.xmlDocument = xdoc;
                        xdw.Title = header;
                        xdw.Height = 600;
                        xdw.Width = 800;
                        xdw.Owner = System.Windows.Application.Current.MainWindow;
                        xdw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        xdw.ResizeMode = ResizeMode.NoResize;
                        xdw.ShowDialog();
                       
                    }
                    catch
                    {
                        TextBox objquery = new TextBox { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                        objquery.Height = 600;
                        objquery.Width = 800;
                        scrollviewer.Content = objquery;
                        window.Content = scrollviewer;
                        window.ShowDialog();
                    }
                }
            }
            catch (Exception exception)
            {
                // Covers failures in window setup or in the fallback itself; these are only logged
                // and no window appears.
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Opens the benchmark-only query for the selected run. A null or empty query shows an
        /// alert instead of a window.
        /// </summary>
        private void SrcQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._viewModel != null)
                {
                    string Query = string.Empty;
                    Query = this._viewModel.SelectedRun_Model.Only_In_Src_Query;
                    // The alert is owned by the main window, and the early return keeps an empty
                    // text window from opening.
                    if (string.IsNullOrEmpty(Query))
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, Query, "Benchmark Query");
                }
            }
            catch(Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Same flow as SrcQuery_Click, but reads the target-only query and titles the window
        /// "Target Query".
        /// </summary>
        private void TrgQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._viewModel != null)
                {
                    string Query = string.Empty;
                    Query = this._viewModel.SelectedRun_Model.Only_In_Target_Query;
                    if (string.IsNullOrEmpty(Query))
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, Query, "Target Query");
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Same flow, but reads the data difference query for the selected run.
        /// </summary>
        private void DiffQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._viewModel != null)
                {
                    string Query = this._viewModel.SelectedRun_Model.Data_Diff_Query;
                    if (string.IsNullOrEmpty(Query))
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, Query, "Difference Query");
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Same flow, but reads the matched data query for the selected run.
        /// </summary>
        private void Matched_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._viewModel != null)
                {
                    string Query = this._viewModel.SelectedRun_Model.Matched_Data_Query;
                    if(string.IsNullOrEmpty(Query))
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, Query, "Matched Query");
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Shows the benchmark and result duplicate queries together in one labeled text block.
        /// </summary>
        private void DuplicateQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._viewModel != null)
                {
                    // String concatenation turns a null part into an empty string, so the labels
                    // always appear. This means the text is never empty and the window opens even
                    // when both duplicate queries are missing.
                    string Query = "Benchmark Duplicates : " + Environment.NewLine + this._viewModel.SelectedRun_Model.DuplicateQuerySource
                        + Environment.NewLine + "Result Duplicates : " + Environment.NewLine + this._viewModel.SelectedRun_Model.DuplicateQueryTarget;
                    if (string.IsNullOrEmpty(Query))
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, Query, "Duplicate Query");
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
    }
}
