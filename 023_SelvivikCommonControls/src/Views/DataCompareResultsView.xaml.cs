/*
 * Shows the results of a data-compare run in two grids, colors their cells from the values they
 * show, and opens query text in modal windows. The two-argument constructor builds a
 * DataCompareRunResultsViewModel from the run and test plan and sets it as DataContext. The click
 * handlers read query strings from that view model's selected run and pass them to ViewXml.
 * ViewXml shows each string in a scrollable text box inside a RadWindow. Handlers catch exceptions
 * and log them through Logger4Net rather than letting them reach the UI.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using Newtonsoft.Json;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DataCompareResultsView.xaml
    /// </summary>
    public partial class DataCompareResultsView : UserControl
    {
        /// <summary>
        /// Only the two-argument constructor sets this field. With the parameterless constructor it
        /// stays null, and every query button handler then does nothing.
        /// </summary>
        private DataCompareRunResultsViewModel _viewModel;
        public DataCompareResultsView()
        {
            InitializeComponent();        
        }

        /// <summary>
        /// The view model becomes the DataContext, so the XAML bindings and the click handlers work
        /// on the same instance and its selected run.
        /// </summary>
        public DataCompareResultsView(DataCompareRunModel run_model,TestPlan testplan)
        {
            InitializeComponent();
            _viewModel = new DataCompareRunResultsViewModel(run_model,  testplan);
            this.DataContext = _viewModel;

        }

        /// <summary>
        /// Runs for every cell the grid loads. It hides the RESULT TYPE column once columns exist,
        /// so that work repeats per cell, and then colors the cell from its value.
        /// </summary>
        private void dgTableValidation_CellLoaded(object sender, CellEventArgs e)
        {
            if (dgTableValidation.Columns.Count > 0)
            {
                dgTableValidation.Columns["RESULT TYPE"].IsVisible = false;
            }

            try
            {
                GridViewCell cell = e.Cell as GridViewCell;
                if (cell == null)
                    return;
                // The cell is reset to black first, so a cell reloaded with a new value doesn't
                // keep red from an earlier one. Only the two cases below turn it red.
                cell.Foreground = Brushes.Black;
                // The test ignores case. A value such as "Source differs from Target" starts with
                // "source" and contains "target", so it is shown in red.
                if (cell.Value != null && cell.Value.ToString().ToLower().StartsWith("source") && cell.Value.ToString().ToLower().Contains("target"))
                {
                    cell.Foreground = Brushes.Red;
                }
                //Drilled down further
                else if (cell.Column.DisplayIndex % 3 == 2 && cell.Value != null && cell.Value.ToString().Equals("D"))
                {
                    // Columns are read in groups of three by display index, with the third one
                    // holding a marker. A value of exactly "D" (case matters) there turns that
                    // cell and the two before it red. For example, display index 5 gives 5 % 3 =
                    // 2, so cells 5, 4 and 3 of the row turn red. The row's cells are indexed here
                    // by display index.
                    cell.Foreground = Brushes.Red;
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].Foreground = Brushes.Red;
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].Foreground = Brushes.Red;
                }
            }
            catch(Exception ex)
            {
                // A coloring error is only logged, so it doesn't propagate out of the CellLoaded
                // event.
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Colors matched-row cells by their shown text. After trimming and ignoring case, "pass"
        /// is green, "fail" is red, and anything else, including empty text, is black. Cells whose
        /// content isn't a TextBlock keep their color.
        /// </summary>
        private void dgMatchedRows_CellLoaded(object sender, CellEventArgs cellarg)
        {
            if (dgMatchedRows.Columns.Count > 0)
            {
                dgMatchedRows.Columns["RESULT TYPE"].IsVisible = false;
            }
            try
            {
                if (cellarg != null && cellarg.Cell != null && cellarg.Cell.Content != null)
                {

                    if (cellarg.Cell.Content is TextBlock)
                    {
                        String value = ((TextBlock)cellarg.Cell.Content).Text;
                        if (!String.IsNullOrEmpty(value) && value.ToLower().Trim().Equals("pass"))
                        {
                            cellarg.Cell.Foreground = new SolidColorBrush(Colors.Green);
                        }
                        else if (!String.IsNullOrEmpty(value) && value.ToLower().Trim().Equals("fail"))
                        {
                            cellarg.Cell.Foreground = Brushes.Red;
                        }
                        else
                        {
                            cellarg.Cell.Foreground = new SolidColorBrush(Colors.Black);
                        }
                    }



                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Shows a string in a modal window, 850 by 640, that is centered on the main window and
        /// can't be resized. With isText true, the string goes into a wrapping text box that
        /// scrolls. Otherwise it is parsed as XML and shown in ViewSchemaWindow. Every call in this
        /// file passes true.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {

                ScrollViewer contentTextBox = new ScrollViewer();//Textbox scrollviewer

                Telerik.Windows.Controls.RadWindow radWindow = new Telerik.Windows.Controls.RadWindow();

                radWindow.Header = header;
                radWindow.Height = 640;
                radWindow.Width = 850;

                radWindow.Owner = System.Windows.Application.Current.MainWindow;
                radWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                radWindow.ResizeMode = System.Windows.ResizeMode.NoResize;


                if (isText == true)
                {
                    System.Windows.Controls.TextBox txtContent = new System.Windows.Controls.TextBox()
                    {
                        Text = xml,
                        TextWrapping = System.Windows.TextWrapping.Wrap,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto
                    };
                    txtContent.Height = 600;
                    txtContent.Width = 800;
                    contentTextBox.Content = txtContent;
                    radWindow.Content = contentTextBox;
                    radWindow.ShowDialog();
                }
                else
                {
                    // If LoadXml or opening the schema window throws, the catch below falls back
                    // to showing the raw string as text in the RadWindow.
                    try
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(xml);

                        ViewSchemaWindow window = new ViewSchemaWindow();
                        window.xmlDocument = xmlDocument;

                        window.Title = header;
                        window.Height = 600;
                        window.Width = 800;
                        window.Owner = System.Windows.Application.Current.MainWindow;
                        window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        window.ResizeMode = System.Windows.ResizeMode.NoResize;

                        window.ShowDialog();
                    }
                    catch
                    {
                        System.Windows.Controls.TextBox txtContent = new System.Windows.Controls.TextBox()
                        {
                            Text = xml,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto
                        };
                        txtContent.Height = 600;
                        txtContent.Width = 800;
                        contentTextBox.Content = txtContent;
                        radWindow.Content = contentTextBox;
                        radWindow.ShowDialog();
                    }
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the selected run's Only_In_Src_Query. A null or empty query gives an alert instead
        /// of an empty window. A null SelectedRun_Model or Model throws and is only logged by the
        /// catch.
        /// </summary>
        private void SrcQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(_viewModel!=null)
                {
                    string temp = string.Empty;

                    temp = _viewModel.SelectedRun_Model.Model.Only_In_Src_Query;

                    if (string.IsNullOrEmpty(temp))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        return;
                    }

                    ViewXml(true, temp, "Source Query");
                }

            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same flow as SrcQuery_Click, reading Only_In_Target_Query instead.
        /// </summary>
        private void TrgQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string temp = string.Empty;

                    temp = _viewModel.SelectedRun_Model.Model.Only_In_Target_Query;

                    if (string.IsNullOrEmpty(temp))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        return;
                    }


                    ViewXml(true, temp, "Target Query");
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same flow as SrcQuery_Click, reading Data_Diff_Query.
        /// </summary>
        private void DiffQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string temp = _viewModel.SelectedRun_Model.Model.Data_Diff_Query;

                    if (string.IsNullOrEmpty(temp))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        return;
                    }

                    ViewXml(true, temp, "Difference Query");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same flow as SrcQuery_Click, reading Matched_Data_Query.
        /// </summary>
        private void Matched_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    string temp = _viewModel.SelectedRun_Model.Model.Matched_Data_Query;

                    if (string.IsNullOrEmpty(temp))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        return;
                    }

                    ViewXml(true, temp, "Matched Query");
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
                    // Joins both duplicate queries under their labels, each on its own line, so
                    // source and target appear in one window. In C# concatenation a null query
                    // adds nothing, so its label is left with nothing under it.
                    string temp = "Source Duplicates : "+Environment.NewLine+_viewModel.SelectedRun_Model.Model.DuplicateQuerySource
                        + Environment.NewLine + "Target Duplicates : "+Environment.NewLine+_viewModel.SelectedRun_Model.Model.DuplicateQueryTarget;

                    if (String.IsNullOrEmpty(temp))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        return;
                    }

                    ViewXml(true, temp, "Duplicate Query");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
