/*
 * Displays the results of an upgrade test run. The constructor that takes a run model and a test
 * plan builds a RunResultsViewModel and binds it as DataContext. Cell-loaded handlers colour cells
 * in the validation and matched-row grids from their text. The query button handlers read a query
 * string from the view model's selected run and show it in a modal window through ViewXml. The
 * parameterless constructor leaves the view model null, so the button handlers then do nothing.
 */
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.GridView;
using Selvivik.CommonControls.Views;
using Selvivik.TestPlans.ViewModel;
namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunResultsView.xaml
    /// </summary>
    public partial class RunResultsView : UserControl
    {
        /// <summary>
        /// Set only by the two-argument constructor; the click handlers check it for null before
        /// reading SelectedRun_Model.
        /// </summary>
        private RunResultsViewModel _viewModel;
        /// <summary>
        /// Loads the layout without a view model or DataContext, so the query buttons have no
        /// effect in this case.
        /// </summary>
        public RunResultsView()
        {
            InitializeComponent();

        }
        public RunResultsView(UpgradeRunModel run_model, TestPlan testplan)
        {
            InitializeComponent();
            // The view model is built from the run model and test plan and set as DataContext so
            // the XAML bindings resolve against it.
            _viewModel = new RunResultsViewModel(run_model, testplan);
            this.DataContext = _viewModel;
        }
        /// <summary>
        /// Colours a validation grid cell from its value each time the cell loads; any exception is
        /// logged rather than raised.
        /// </summary>
        private void dgTableValidation_CellLoaded(object sender, CellEventArgs e)
        {
            try
            {
                // Cells that are not GridViewCell instances are skipped.
                GridViewCell cell = e.Cell as GridViewCell;
                if (cell == null)
                {
                    return;
                }
                // Foreground is reset to black and a red style applied earlier is removed, so a
                // cell loaded again with a new value does not keep the colouring from its previous
                // value; the style check compares by reference against the resource instance.
                cell.Foreground = Brushes.Black;
                if (cell.Style == (Style)Resources["RedColorCellStyle"])
                {
                    cell.ClearValue(FrameworkElement.StyleProperty);
                }
                // A value such as "Pre-count 10, Post-count 12" (lower-cased, it starts with
                // "pre-" and contains "post-") gets the red style unless it also contains "data
                // matched with variance". The return then skips the column check below.
                if (cell.Value != null && cell.Value.ToString().ToLower().StartsWith("pre-") && cell.Value.ToString().ToLower().Contains("post-"))
                {
                    if (!cell.Value.ToString().ToLower().Contains("data matched with variance"))
                        e.Cell.Style = (Style)Resources["RedColorCellStyle"];
                    return;
                }
                // The check applies to display indices 2, 5, 8 and so on. For a cell at index 5
                // that holds exactly "D", that cell and the cells at indices 4 and 3 in the same
                // row turn red. Indices 0 and 1 never reach the subtraction, so the computed
                // indices are never negative.
                if (cell.Column.DisplayIndex % 3 == 2)
                {
                    if (cell.Value != null && cell.Value.ToString().Equals("D")) // D-Target value and Source value are different
                    {
                        cell.Foreground = Brushes.Red;
                        (e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1] as GridViewCell).Foreground = Brushes.Red;
                        (e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2] as GridViewCell).Foreground = Brushes.Red;
                    }
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Colours matched-row cells whose content is a TextBlock. Text equal to "pass" after
        /// trimming and ignoring case turns green, "fail" turns red, and anything else, including
        /// empty text, turns black, which also resets a reloaded cell.
        /// </summary>
        private void dgMatchedRows_CellLoaded(object sender, CellEventArgs cellarg)
        {
            try
            {
                if (cellarg != null && cellarg.Cell != null && cellarg.Cell.Content != null && cellarg.Cell.Content is TextBlock)
                {
                    String strVal = (cellarg.Cell.Content as TextBlock).Text;
                    if (!string.IsNullOrEmpty(strVal) && strVal.ToLower().Trim().Equals("pass"))
                    {
                        cellarg.Cell.Foreground = new SolidColorBrush(Colors.Green);
                    }
                    else if (!string.IsNullOrEmpty(strVal) && strVal.ToLower().Trim().Equals("fail"))
                    {
                        cellarg.Cell.Foreground = Brushes.Red;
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
        /// Shows text in a modal window owned by the main window. With isText true, the text goes
        /// into a wrapping, scrollable TextBox inside a 520 by 420 RadWindow. Otherwise the text is
        /// parsed as XML and shown in an 800 by 600 ViewSchemaWindow. Every caller in this class
        /// passes true.
        /// </summary>
        private void ViewXml(bool isText, string xml, string Header)
        {
            try
            {
                ScrollViewer scrollViewer = new ScrollViewer();
                RadWindow rw = new RadWindow();
                rw.Header = Header;
                rw.Height = 420;
                rw.Width = 520;
                rw.Owner = System.Windows.Application.Current.MainWindow;
                rw.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                rw.ResizeMode = ResizeMode.CanResizeWithGrip;
                if (isText)
                {
                    TextBox textBox = new TextBox();
                    textBox.Text = xml;
                    textBox.TextWrapping = TextWrapping.Wrap;
                    textBox.VerticalContentAlignment = VerticalAlignment.Top;
                    textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    textBox.Height = 340;
                    textBox.Width = 480;
                    scrollViewer.Content = textBox;

                    rw.Content = scrollViewer;
                    rw.ShowDialog();
                }
                else
                {
                    try
                    {
                        // If LoadXml throws on malformed input, or showing the schema window
                        // fails, the catch below shows the raw text in the same RadWindow layout
                        // instead of reporting an error.
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(xml);
                        ViewSchemaWindow view = new ViewSchemaWindow();
                        view.xmlDocument = xmlDoc;
                        view.Title = Header;
                        view.Height = 600;
                        view.Width = 800;
                        view.Owner = System.Windows.Application.Current.MainWindow;
                        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        view.ResizeMode = ResizeMode.NoResize;
                        view.ShowDialog();
                    }
                    catch
                    {
                        TextBox textBox = new TextBox();
                        textBox.Text = xml;
                        textBox.TextWrapping = TextWrapping.Wrap;
                        textBox.VerticalContentAlignment = VerticalAlignment.Top;
                        textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        textBox.Height = 340;
                        textBox.Width = 480;
                        scrollViewer.Content = textBox;

                        rw.Content = scrollViewer;
                        rw.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while building or showing either window are logged and not rethrown, so a
                // failed display leaves the view usable.
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Shows the selected run's Only_In_Src_Query under the "Pre-Connection Query" header, or
        /// an alert when it is null or empty. A null SelectedRun_Model throws inside the try and is
        /// logged.
        /// </summary>
        private void SrcQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string only_in_src_query = string.Empty;
                    only_in_src_query = _viewModel.SelectedRun_Model.Only_In_Src_Query;
                    if (string.IsNullOrEmpty(only_in_src_query))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }


                    ViewXml(true, only_in_src_query, "Pre-Connection Query");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same flow as SrcQuery_Click, using Only_In_Target_Query.
        /// </summary>
        private void TrgQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string only_in_target_query = string.Empty;
                    only_in_target_query = _viewModel.SelectedRun_Model.Only_In_Target_Query;
                    if (string.IsNullOrEmpty(only_in_target_query))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }


                    ViewXml(true, only_in_target_query, "Target Query");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same flow, using Data_Diff_Query with the header "Difference Query".
        /// </summary>
        private void DiffQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string data_diff_query = _viewModel.SelectedRun_Model.Data_Diff_Query;
                    if (string.IsNullOrEmpty(data_diff_query))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }


                    ViewXml(true, data_diff_query, "Difference Query");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same flow, using Matched_Data_Query.
        /// </summary>
        private void Matched_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string matched_data_query = _viewModel.SelectedRun_Model.Matched_Data_Query;
                    if (string.IsNullOrEmpty(matched_data_query))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }


                    ViewXml(true, matched_data_query, "Matched Query");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Combines the source and target duplicate queries into one labelled text, with each label
        /// followed by a line break. A null query part adds nothing to the concatenation, which
        /// leaves just its label.
        /// </summary>
        private void DuplicateQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string duplicate_data_query = "Source Duplicates : " + Environment.NewLine + _viewModel.SelectedRun_Model.DuplicateQuerySource + Environment.NewLine + "Target Duplicates : " + Environment.NewLine + _viewModel.SelectedRun_Model.DuplicateQueryTarget;
                    if (string.IsNullOrEmpty(duplicate_data_query))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }


                    ViewXml(true, duplicate_data_query, "Duplicate Query");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }



}
