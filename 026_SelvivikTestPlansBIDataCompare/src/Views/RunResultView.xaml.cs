/*
 * Code-behind for the view of a data-compare run's results. The two-argument constructor builds a
 * RunResultsViewModel from the run model and test plan and makes it the DataContext. The
 * parameterless constructor leaves no view model, so every query button then does nothing. Two
 * CellLoaded handlers colour grid cells by their content. The query buttons read one query string
 * from the selected run's model, show an alert when it is empty, and otherwise pass it to ViewXml
 * for a modal window. Exceptions in every handler are logged through Logger4Net rather than
 * rethrown.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for RunResultView.xaml
    /// </summary>
    public partial class RunResultView : UserControl
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; each click handler checks for
        /// this.
        /// </summary>
        private RunResultsViewModel _viewModel;
        public RunResultView()
        {
            InitializeComponent();
        }
        public RunResultView(DataCompareRunModel run_model, TestPlan testplan)
        {
            InitializeComponent();

            _viewModel = new RunResultsViewModel(run_model, testplan);
            this.DataContext = _viewModel;
        }

        #region EventHandlers

        /// <summary>
        /// Grid cells are reused as rows scroll, so each load recomputes the styling from the
        /// current value alone.
        /// </summary>
        private void dgTableValidation_CellLoaded(object sender, Telerik.Windows.Controls.GridView.CellEventArgs e)
        {
            try
            {
                GridViewCell cell = e.Cell as GridViewCell;
                if (cell == null)
                    return;
                // A reused cell keeps no red style or colour from the value it held before.
                cell.ClearValue(FrameworkElement.StyleProperty);
                cell.ClearValue(Control.ForegroundProperty);
                if (cell.Value != null)
                {
                    // The check is case-insensitive. "SrcTable" matches by its prefix, and any
                    // value containing "tgt" anywhere, such as "col_tgt", also matches.
                    if (cell.Value.ToString().ToLower().StartsWith("src") || cell.Value.ToString().ToLower().Contains("tgt"))
                    {
                        e.Cell.Style = (Style)Resources["RedColorCellStyle"];
                    }

                }
                // An upper-cased value such as "Source Report: Sales" gets the red style. Because
                // of the else-if, the "D" check below is skipped for such cells.
                if (cell.Value != null && (cell.Value.ToString().ToUpper().StartsWith("SOURCE REPORT") || cell.Value.ToString().ToUpper().Contains("TARGET REPORT")))
                {
                    e.Cell.Style = (Style)Resources["RedColorCellStyle"];
                }
                else if (cell.Column.DisplayIndex % 3 == 2 && cell.Value != null && cell.Value.ToString().Equals("D"))
                {
                    cell.Foreground = System.Windows.Media.Brushes.Red;
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].Foreground = System.Windows.Media.Brushes.Red;
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].Foreground = System.Windows.Media.Brushes.Red;
                }
            }
            catch (Exception ex)
            {
                // Failures such as a missing style resource or a bad cell index are logged, and
                // the grid keeps loading.
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Only TextBlock content is inspected. Trimmed, case-insensitive "pass" becomes green and
        /// "fail" red, and everything else is set back to black so a reused cell loses an earlier
        /// colour.
        /// </summary>
        private void dgMatchedRows_CellLoaded(object sender, Telerik.Windows.Controls.GridView.CellEventArgs cellarg)
        {
            try
            {
                if (cellarg != null && cellarg.Cell != null && cellarg.Cell.Content != null && cellarg.Cell.Content is TextBlock)
                {
                    String value = ((TextBlock)cellarg.Cell.Content).Text;
                    if (!String.IsNullOrEmpty(value) && value.ToLower().Trim().Equals("pass"))
                    {
                        cellarg.Cell.Foreground = new SolidColorBrush(Colors.Green);
                    }
                    else if (!String.IsNullOrEmpty(value) && value.ToLower().Trim().Equals("fail"))
                    {
                        cellarg.Cell.Foreground = System.Windows.Media.Brushes.Red;
                    }
                    else
                    {
                        cellarg.Cell.Foreground = new SolidColorBrush(Colors.Black);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// With isText true, the string is shown in a wrapping TextBox inside a fixed 850x640
        /// RadWindow. Otherwise it is parsed as XML into a ViewSchemaWindow, with a fallback to the
        /// same text window. Every caller in this class passes true.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                ScrollViewer scrollViewer = new ScrollViewer();
                RadWindow vmWindow = new RadWindow();

                vmWindow.Header = header;
                vmWindow.Height = 640;
                vmWindow.Width = 850;
                vmWindow.Owner = Application.Current.MainWindow;
                vmWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                vmWindow.ResizeMode = ResizeMode.NoResize;
                if (isText)
                {
                    var gridResultInfoImageLogText = new TextBox
                    {
                        Text = xml,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                    };
                    gridResultInfoImageLogText.Height = 600;
                    gridResultInfoImageLogText.Width = 800;
                    scrollViewer.Content = gridResultInfoImageLogText;
                    vmWindow.Content = scrollViewer;
                    // ShowDialog blocks until the user closes the window.
                    vmWindow.ShowDialog();
                }
                else
                {
                    try
                    {
                        XmlDocument viwer = new XmlDocument();
                        viwer.LoadXml(xml);
                        ViewSchemaWindow gridResultInfoImageLog = new ViewSchemaWindow();
                        gridResultInfoImageLog.xmlDocument = viwer;
                        gridResultInfoImageLog.Title = header;
                        gridResultInfoImageLog.Height = 600;
                        gridResultInfoImageLog.Width = 800;
                        gridResultInfoImageLog.Owner = Application.Current.MainWindow;
                        gridResultInfoImageLog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        gridResultInfoImageLog.ResizeMode = ResizeMode.NoResize;
                        gridResultInfoImageLog.ShowDialog();
                    }
                    catch
                    {
                        var gridResultInfoImageLogText = new TextBox
                        {
                            Text = xml,
                            TextWrapping = TextWrapping.Wrap,
                            VerticalContentAlignment = VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                        };
                        gridResultInfoImageLogText.Height = 600;
                        gridResultInfoImageLogText.Width = 800;
                        scrollViewer.Content = gridResultInfoImageLogText;
                        vmWindow.Content = scrollViewer;
                        vmWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers failures while building either window; they are logged and no window
                // appears.
                Logger4Net.WriteException(ex);
            }
        }

        private void SrcQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null SelectedRun_Model or Model throws here, and the catch below logs it, so
                // nothing is shown.
                if (_viewModel != null)
                {
                    String xml = string.Empty;
                    xml = _viewModel.SelectedRun_Model.Model.Only_In_Src_Query;
                    // A null or empty query produces an alert instead of an empty window.
                    if (String.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
                        return;
                    }
                    String header = "Source Query";
                    ViewXml(true, xml, header);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same flow as SrcQuery_Click, but reads Only_In_Target_Query.
        /// </summary>
        private void TrgQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    String xml = string.Empty;
                    xml = _viewModel.SelectedRun_Model.Model.Only_In_Target_Query;
                    if (String.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
                        return;
                    }
                    String header = "Target Query";
                    ViewXml(true, xml, header);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same flow, showing Data_Diff_Query under the "Difference Query" header.
        /// </summary>
        private void DiffQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    String xml = _viewModel.SelectedRun_Model.Model.Data_Diff_Query;
                    if (String.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
                        return;
                    }
                    String header = "Difference Query";
                    ViewXml(true, xml, header);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same flow, showing Matched_Data_Query under the "Matched Query" header.
        /// </summary>
        private void Matched_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    String xml = _viewModel.SelectedRun_Model.Model.Matched_Data_Query;
                    if (String.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
                        return;
                    }
                    String header = "Matched Query";
                    ViewXml(true, xml, header);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void DuplicateQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    // Both duplicate queries are joined under labels on separate lines. A null
                    // part concatenates as an empty string, so the labels still appear when one
                    // query is missing.
                    String xml = "Source Duplicates : " + Environment.NewLine + _viewModel.SelectedRun_Model.Model.DuplicateQuerySource + Environment.NewLine
                        + "Target Duplicates : " + Environment.NewLine + _viewModel.SelectedRun_Model.Model.DuplicateQueryTarget;
                    if (String.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
                        return;
                    }
                    String header = "Duplicate Query";
                    ViewXml(true, xml, header);
                }
            }
            catch (Exception ex)
            {
                // Logged like the other handlers; the view stays open.
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }
}
