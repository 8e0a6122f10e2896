/*
 * Shows the results of an upgrade run and lets the user open the run's stored queries in a popup.
 * The constructor that takes a run model and a test plan builds an UpgradeRunResultsViewModel and
 * makes it the DataContext, so the XAML bindings read from it. The parameterless constructor
 * leaves _viewModel null, and then every query button does nothing. Two cell-loaded handlers color
 * grid cells by their text, and five click handlers read a query string from SelectedRun_Model and
 * pass it to ViewXml. Each handler logs its exceptions instead of letting them escape.
 */
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Views
{
	/// <summary>
	/// Interaction logic for UpgradeRunResultsView.xaml
	/// </summary>
	public partial class UpgradeRunResultsView : UserControl
	{
		private UpgradeRunResultsViewModel _viewModel;
		public UpgradeRunResultsView()
		{
			InitializeComponent();
		}

		public UpgradeRunResultsView(UpgradeRunModel run_model, Entities.TestPlan testplan)
		{
			InitializeComponent();
			this._viewModel = new UpgradeRunResultsViewModel(run_model, testplan);
			this.DataContext = this._viewModel;
		}

		/// <summary>
		/// Runs once for each cell the grid loads, so the RESULT TYPE column is hidden again on
		/// every call once columns exist. Each cell is first set to black, so it only ends up red
		/// when one of the two tests below matches on this load. Text that starts with "pre-" and
		/// contains "post-" (any case) turns red unless it says "data matched with variance".
		/// Otherwise, columns are read as groups of three: a cell at display index 5 holding
		/// exactly "D" turns red along with the cells at indexes 4 and 3.
		/// </summary>
		private void dgTableValidation_CellLoaded(object sender, CellEventArgs e)
		{
			if (dgTableValidation.Columns.Count > 0)
				dgTableValidation.Columns["RESULT TYPE"].IsVisible = false;
			try
			{
				GridViewCell cell = e.Cell as GridViewCell;
				if (cell == null) return;
				cell.Foreground = Brushes.Black;
				if (cell.Value != null && cell.Value.ToString().ToLower().StartsWith("pre-") && cell.Value.ToString().ToLower().Contains("post-"))
				{
					if (!cell.Value.ToString().ToLower().Contains("data matched with variance"))
						cell.Foreground = Brushes.Red;
				}
				else if (cell.Column.DisplayIndex % 3 == 2 && cell.Value != null && cell.Value.ToString().Equals("D"))
				{
					cell.Foreground = Brushes.Red;
					e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].Foreground = Brushes.Red;
					e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].Foreground = Brushes.Red;

				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}

		}

		/// <summary>
		/// Reads the text of the cell's TextBlock, trims it and compares it ignoring case. "pass"
		/// turns green, "fail" turns red, and anything else, including empty text, turns black.
		/// Cells whose content is not a TextBlock keep whatever color they already have.
		/// </summary>
		private void dgMatchedRows_CellLoaded(object sender, CellEventArgs cellarg)
		{
			if (dgMatchedRows.Columns.Count > 0)
				dgMatchedRows.Columns["RESULT TYPE"].IsVisible = false;
			try
			{
				if (cellarg != null && cellarg.Cell != null && cellarg.Cell.Content != null && cellarg.Cell.Content is TextBlock)
				{
					string value = ((TextBlock)cellarg.Cell.Content).Text;
					if (!string.IsNullOrEmpty(value) && value.ToLower().Trim().Equals("pass"))
					{
						cellarg.Cell.Foreground = new SolidColorBrush(Colors.Green);
					}
					else if (!string.IsNullOrEmpty(value) && value.ToLower().Trim().Equals("fail"))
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
		/// Shows text modally, centered on the main window, so the caller waits until the user
		/// closes it. With isText true, the string goes into a wrapping, scrollable 800x600 TextBox
		/// inside a fixed 850x640 RadWindow. With isText false, the string is parsed as XML and
		/// shown in a ViewSchemaWindow, whose xmlDocument setter builds its tree and rendered view.
		/// </summary>
		private void ViewXml(bool isText, string xml, string header)
		{
			try
			{
				ScrollViewer scrollView = new ScrollViewer();
				RadWindow win = new RadWindow();
				win.Header = header;
				win.Height = 640;
				win.Width = 850;
				win.Owner = Application.Current.MainWindow;
				win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
				win.ResizeMode = System.Windows.ResizeMode.NoResize;
				if (isText)
				{
					TextBox txtcon = new TextBox()
					{
						Text = xml,
						TextWrapping = System.Windows.TextWrapping.Wrap,
						VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
						HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
						VerticalScrollBarVisibility = ScrollBarVisibility.Auto
					};
					txtcon.Height = 600;
					txtcon.Width = 800;
					scrollView.Content = txtcon;
					win.Content = scrollView;
					win.ShowDialog();

				}
				else
				{
					// If parsing or opening the schema window fails, the bare catch falls back to
					// the same plain-text window used for isText true.
					try
					{
						System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
						doc.LoadXml(xml);
						ViewSchemaWindow view = new ViewSchemaWindow();
						view.xmlDocument = doc;
						view.Title = header;
						view.Height = 600;
						view.Width = 800;
						view.Owner = Application.Current.MainWindow;
						view.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
						view.ResizeMode = System.Windows.ResizeMode.NoResize;
						view.ShowDialog();
					}
					catch
					{
						TextBox txtcon = new TextBox()
						{
							Text = xml,
							TextWrapping = System.Windows.TextWrapping.Wrap,
							VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
							HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
							VerticalScrollBarVisibility = ScrollBarVisibility.Auto
						};
						txtcon.Height = 600;
						txtcon.Width = 800;
						scrollView.Content = txtcon;
						win.Content = scrollView;
						win.ShowDialog();
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}
		/// <summary>
		/// Opens the run's Only_In_Src_Query as plain text. A null or empty query shows an alert
		/// and stops before any window is built.
		/// </summary>
		private void SrcQuery_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this._viewModel != null)
				{
					string query = string.Empty;
					query = this._viewModel.SelectedRun_Model.Only_In_Src_Query;
					if (string.IsNullOrEmpty(query))
					{
						RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
						return;
					}
					ViewXml(true, query, "Source Query");
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}

		}

		/// <summary>
		/// Works like SrcQuery_Click, but reads Only_In_Target_Query and uses the header "Target
		/// Query".
		/// </summary>
		private void TrgQuery_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this._viewModel != null)
				{
					string query = string.Empty;
					query = this._viewModel.SelectedRun_Model.Only_In_Target_Query;
					if (string.IsNullOrEmpty(query))
					{
						RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
						return;
					}
					ViewXml(true, query, "Target Query");
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

		/// <summary>
		/// Shows Data_Diff_Query under the header "Difference Query", with the same empty-query
		/// alert.
		/// </summary>
		private void DiffQuery_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this._viewModel != null)
				{
					string query = this._viewModel.SelectedRun_Model.Data_Diff_Query;
					if (string.IsNullOrEmpty(query))
					{
						RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
						return;
					}
					ViewXml(true, query, "Difference Query");
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

		/// <summary>
		/// Shows Matched_Data_Query under the header "Matched Query", with the same empty-query
		/// alert.
		/// </summary>
		private void Matched_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this._viewModel != null)
				{
					string query = this._viewModel.SelectedRun_Model.Matched_Data_Query;
					if (string.IsNullOrEmpty(query))
					{
						RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
						return;
					}
					ViewXml(true, query, "Matched Query");
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

		/// <summary>
		/// Shows the source and target duplicate queries in one text window. Each query gets its
		/// own label line, for example "Source Duplicates : ", then the source query, then "Target
		/// Duplicates : ", then the target query.
		/// </summary>
		private void DuplicateQuery_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this._viewModel != null)
				{
					string query = "Source Duplicates : " + Environment.NewLine + this._viewModel.SelectedRun_Model.DuplicateQuerySource +
						Environment.NewLine + "Target Duplicates : " + Environment.NewLine + this._viewModel.SelectedRun_Model.DuplicateQueryTarget;
					if (string.IsNullOrEmpty(query))
					{
						RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = "No Data found for selected item.", Owner = Application.Current.MainWindow });
						return;
					}
					ViewXml(true, query, "Duplicate Query");
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}
	}    
}
