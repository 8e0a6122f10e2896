/*
 * Drives a run-comparison screen's UI behaviour from code: it handles events from Telerik grids, a
 * data form, hyperlinks and a combo box, and forwards user actions to the
 * BICrossEnvironmentViewModel held in DataContext. Every DataContext cast is to that view model
 * type. Data-loading handlers reset column visibility, apply default grouping and hide optional
 * columns according to the view model's Settings flags. Cell-loaded handling colours result rows.
 * Template builders generate bound TextBlock, Hyperlink or Button cell templates at runtime. A
 * modal diff window compares pre-run and post-run catalog bytes.
 */
namespace Selvivik.TestPlans.Views
{
    using Selvivik.CommonControls.Converter;
    using Selvivik.CommonControls.Model.Catalog;
    using Selvivik.TestPlans.ViewModel;
    using System;
    using System.Data;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Data.DataForm;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Interaction logic for RunView.xaml
    /// </summary>
    public partial class RunView : UserControl
    {
        #region Constructors
        public RunView()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Events
        /// <summary>
        /// AutoGeneratingField event of RadDataForm
        /// To change the lables manually
        /// as required.
        /// </summary>
        /// <param name="sender">RadDataForm</param>
        /// <param name="e">AutoGeneratingFieldEventArgs object.</param>
        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    // The label text is unchanged here, so the Name field simply stays visible
                    // under its own name.
                    e.DataField.Label = ((string)(e.DataField.Label)).Replace("Name", "Name");
                    break;

                case "EmailAddress":
                    e.DataField.Label = ((string)(e.DataField.Label)).Replace("EmailAddress", "Email Address");
                    break;

                case "Notification_Type":
                    e.DataField.Label = ((string)(e.DataField.Label)).Replace("Notification_Type", "Notification Type");
                    break;

                default:
                    e.DataField.Visibility = Visibility.Collapsed;
                    return;
            }
        }

        private void grid_Data_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            // Only the removal of the Benchmark_User grouping is blocked; adding or removing any
            // other grouping is left to the grid.
            if (e.Action == GroupingEventAction.Remove && ((e.GroupDescriptor as ColumnGroupDescriptor).Column as GridViewDataColumn).UniqueName.ToString() == "Benchmark_User")
            {
                // Cancelling keeps the grouping in place, so the rows stay grouped by benchmark
                // user even though that column is hidden by grid_Details_DataLoading.
                e.Cancel = true;
                // The alert is queued through the application dispatcher instead of being shown
                // directly inside the grouping event.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    TextBlock errorDesc = new TextBlock();
                    // A capped width with wrapping keeps a long message from stretching the alert
                    // dialog.
                    errorDesc.MaxWidth = 350;
                    errorDesc.TextWrapping = TextWrapping.Wrap;

                    errorDesc.Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335").ToString();

                    RadWindow.Alert(new DialogParameters
                    {
                        Content = errorDesc,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow

                    });

                });
                 
            }
            
        }
        #endregion

        #region Private Methods

        private void grid_Details_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            // A null DataContext casts to null, and the handler then does nothing.
            BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;

            if (viewModel != null)
            {
                var grid = (RadGridView)sender;

                // All columns are made visible again first, so columns hidden during an earlier
                // load do not stay hidden when data reloads.
                foreach (var column in grid.Columns)
                {
                    column.IsVisible = true;
                }

                if (grid.Columns.Count > 0)
                {
                    // Existing groupings are replaced, so after each load the grid is grouped by
                    // Benchmark_User alone.
                    grid.GroupDescriptors.Clear();
                    var ColumnGroup = new ColumnGroupDescriptor()
                    {
                        Column = grid.Columns["Benchmark_User"]
                    };
                    if (!grid.GroupDescriptors.Contains(ColumnGroup))
                    {
                        grid.GroupDescriptors.Add(ColumnGroup);
                    }

                    // The grouping column is hidden after it is used for grouping; the groups
                    // remain, and grid_Data_Grouping stops the user from removing them.
                    grid.Columns["Benchmark_User"].IsVisible = false;
                }



                // Only one branch of this chain runs: if IsCatalogXML is false, the Permissions
                // and Audit Data checks are skipped, and the Permissions check runs only when
                // IsCatalogXML is true.
                if (viewModel != null && !viewModel.Settings.IsCatalogXML)
                {
                    var grid1 = (RadGridView)sender;

                    if (grid1 != null)
                    {
                        foreach (var column in grid1.Columns)
                        {

                            // Any exception for a single column, such as a null Header, is ignored
                            // and the loop continues with the next column.
                            try
                            {

                                // Columns are matched by trimmed header text, not by unique name.
                                if (column.Header.ToString().Trim() == "Catalog XML")
                                {
                                    column.IsVisible = false;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                else if (viewModel != null && !viewModel.Settings.IsPermissions)
                {
                    var grid1 = (RadGridView)sender;

                    if (grid1 != null)
                    {
                        foreach (var column in grid1.Columns)
                        {

                            try
                            {

                                if (column.Header.ToString().Trim() == "Permissions")
                                {
                                    column.IsVisible = false;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else if (viewModel != null && !viewModel.Settings.IsAuditdata)
                {
                    var grid1 = (RadGridView)sender;

                    if (grid1 != null)
                    {
                        foreach (var column in grid1.Columns)
                        {

                            try
                            {

                                if (column.Header.ToString().Trim() == "Audit Data")
                                {
                                    column.IsVisible = false;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
        private void grd_src_views_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            
        }
        private void Bread_Crumb_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                // The Hyperlink's CommandParameter, as text, tells the view model which crumb was
                // clicked. A non-Hyperlink sender or a missing view model ends in the catch, which
                // logs the exception.
                viewModel.Bread_Crumb_Click(((sender as Hyperlink).CommandParameter.ToString()));
                
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        private void dgTableValidation_CellLoaded(object sender, CellEventArgs e)
        {
            try
            {
                GridViewCell cell = e.Cell as GridViewCell;

                if (cell == null)
                {
                    return;
                }

                // The previous style is cleared first, so a highlight from an earlier value does
                // not stay when the cell is loaded again.
                cell.ClearValue(FrameworkElement.StyleProperty);

                // This test stands alone: when it sets the red style, the checks below still run.
                // Values starting with "benchmark" or containing "result", in any case, are
                // marked, e.g. "Benchmark Total" or "Results".
                if (cell.Value != null && ((cell.Value).ToString().ToLower().StartsWith("benchmark") || (cell.Value).ToString().ToLower().Contains("result")))
                {
                    e.Cell.Style=(Style)this.Resources["RedColorCellStyle"];
                }
                // An upper-case comparison makes "Source report A" match just as "SOURCE REPORT A"
                // does.
                if (cell.Value != null && ((cell.Value).ToString().ToUpper().StartsWith("SOURCE REPORT") || (cell.Value).ToString().ToUpper().Contains("TARGET REPORT")))
                {
                    e.Cell.Style = (Style)this.Resources["RedColorCellStyle"];
                }
                else if (cell.Column.DisplayIndex % 3 == 2 && cell.Value != null && ((cell.Value)).ToString().Equals("D"))
                {
                    cell.Foreground = Brushes.Red;

                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].Foreground = Brushes.Red;
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].Foreground = Brushes.Red;
                }
                else if (cell.Column.DisplayIndex % 3 == 2)
                {
                    // Any other value in a flag column resets the foreground of all three cells in
                    // its group, so recycled cells drop an earlier red.
                    cell.ClearValue(Control.ForegroundProperty);
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 1].ClearValue(Control.ForegroundProperty);
                    e.Cell.ParentRow.Cells[cell.Column.DisplayIndex - 2].ClearValue(Control.ForegroundProperty);
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        private void Open_Click_Action(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked link carries the row's EnvRunModel as its CommandParameter.
                EnvRunModel envRunModel = (EnvRunModel)(sender as Hyperlink).CommandParameter;
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                // Selecting the same item in the drop-down keeps it in step with the link that was
                // clicked.
                this.Combobox_ReportDrpdwn.SelectedItem = envRunModel;
                viewModel.OpenAction(envRunModel);
                // Afterwards the view switches back to the first tab of regresion_tab.
                this.regresion_tab.SelectedIndex = 0;
            }
            catch(Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                EnvRunModel envRunModel = (EnvRunModel)((Telerik.Windows.Controls.RadComboBox)sender).SelectedItem;
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                // A null selection, as when the combo box is cleared, opens nothing.
                if (envRunModel != null)
                {
                    viewModel.OpenAction(envRunModel);
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        private void dgTableValidation_DataLoaded_1(object sender, EventArgs e)
        {
            try
            {
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                
                if (viewModel != null)
                {
                    var grid = (RadGridView)sender;

                    foreach (var column in grid.Columns)
                    {
                        column.IsVisible = true;
                    }

                    // The default RESULT TYPE grouping is applied only when the grid has no
                    // grouping yet, so a grouping the user chose survives later loads.
                    if (grid.GroupDescriptors.Count == 0 && grid.Columns.Count > 0)
                    {
                        grid.GroupDescriptors.Clear();
                        var columnGroup = new ColumnGroupDescriptor()
                        {
                            Column = grid.Columns["RESULT TYPE"]
                        };

                        if (!grid.GroupDescriptors.Contains(columnGroup))
                        {
                            grid.GroupDescriptors.Add(columnGroup);
                        }
                    }
                    
                }
            }
            catch (Exception)
            {
            }
        }

        private void RadGridView_AutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
        {
            var gridViewDataColumn = (GridViewDataColumn)(object)e.Column;

            var binding = gridViewDataColumn.DataMemberBinding;

            // Only columns whose bound path contains "_json" get the hyperlink template; all other
            // columns keep their generated template.
            if (binding.Path.Path.Contains("_json"))
            {
                gridViewDataColumn.CellTemplate = this.Create_Template_Json(binding.Path.Path);                
                
            }
        }


        /// <summary>
        /// Builds a cell template of TextBlock, then Hyperlink, then TextBlock. The outer TextBlock
        /// is needed because a Hyperlink is an inline element and must be hosted in a text
        /// container.
        /// </summary>
        private DataTemplate Create_Template_Json(string path)
        {
           
            FrameworkElementFactory cellText_Block = new FrameworkElementFactory(typeof(TextBlock));
                        
            // The "[path]" indexer binding looks up the cell's value by column name, e.g.
            // "[Result_json]". The converter with parameter "Text" supplies the displayed text.
            cellText_Block.SetBinding(TextBlock.TextProperty, new Binding(string.Format("[{0}]", path))
            {
                Converter = new PowerBIControlsVisibilityConverter(),
                ConverterParameter = "Text"
            });
                        
            var hyper = new FrameworkElementFactory(typeof(Hyperlink));
            // The full cell value is also shown as the link's tooltip.
            hyper.SetBinding(Hyperlink.ToolTipProperty, new Binding(string.Format("[{0}]", path)));

            BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;

            if (viewModel != null)
            {
                // The command is set once when the template is built, so it is attached only if
                // DataContext already holds the view model at that moment.
                hyper.SetValue(Hyperlink.CommandProperty, viewModel.ViewJsonDataCommand);
            }
            // The cell's raw value is passed as the parameter to ViewJsonDataCommand.
            hyper.SetBinding(Hyperlink.CommandParameterProperty, new Binding(string.Format("[{0}]", path)));

            hyper.AppendChild(cellText_Block);

            var hyperlink_text_Block = new FrameworkElementFactory(typeof(TextBlock));

            hyperlink_text_Block.AppendChild(hyper);

            var template = new DataTemplate();
            template.VisualTree = hyperlink_text_Block;
            // Sealing makes the template read-only so it can be shared by all cells of the column.
            template.Seal();
            return template;
           
        }

        /// <summary>
        /// Builds a read-only template whose TextBlock text and underline both come from the same
        /// indexer binding, through the converter with parameters "Text" and "Underline".
        /// </summary>
        public DataTemplate GenerateCellTemplate(string propertyName)
        {
            DataTemplate cellTemplate = new DataTemplate();
            string NameProperty = string.Format("{0}_TextBlock", propertyName);
            // The element is named "{propertyName}_TextBlock", e.g. "Status_TextBlock", so it can
            // be found by name inside the template.
            var textBlockControl = new FrameworkElementFactory(typeof(TextBlock), NameProperty);
            textBlockControl.SetBinding(TextBlock.TextProperty, new Binding(string.Format("[{0}]", propertyName))
            {
                Converter = new PowerBIControlsVisibilityConverter(),
                ConverterParameter = "Text"
            });
            textBlockControl.SetValue(TextBlock.TextDecorationsProperty, new Binding(string.Format("[{0}]", propertyName))
            {
                Converter = new PowerBIControlsVisibilityConverter(),
                ConverterParameter = "Underline"
            });
            // The hand cursor marks the text as clickable.
            textBlockControl.SetValue(TextBlock.CursorProperty, Cursors.Hand);
            cellTemplate.VisualTree = textBlockControl;
            cellTemplate.Seal();

            return cellTemplate;

        }
        
        private DataTemplate getDataTemplate(string path)
        {
            DataTemplate datatemplate = new DataTemplate();
            var button = new FrameworkElementFactory(typeof(Button));
            // The button content is bound by indexer to the column named by path, and the button
            // is wrapped in a StackPanel.
            button.SetValue(Button.ContentProperty, new Binding(string.Format("[{0}]", path)));
            var border = new FrameworkElementFactory(typeof(StackPanel));
            border.AppendChild(button);
            datatemplate = new DataTemplate()
            {
                VisualTree = border
            };
            datatemplate.Seal();
            return datatemplate;
        }

        /// <summary>
        /// Clears grouping on all five result grids when the source selection changes. Any loading
        /// handler that adds grouping only when none exists can then reapply its default.
        /// </summary>
        private void grd_src_views_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            diff_grid.GroupDescriptors.Clear();
            onlyinbenchmark_gird.GroupDescriptors.Clear();
            onlyinrun_gird.GroupDescriptors.Clear();
            Benchmark_grid.GroupDescriptors.Clear();
            Run_grid.GroupDescriptors.Clear();
        }

        private void Open_Click_Action_Json(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null CommandParameter, or a missing PreRunModel or PostRunModel, throws here
                // or below and ends in the logged catch.
                EnvRunModel envRunModel = (EnvRunModel)(sender as Hyperlink).CommandParameter;
                RadWindow window = new RadWindow();
                DiffPlex.Wpf.Controls.DiffViewer control = new DiffPlex.Wpf.Controls.DiffViewer();
                // The pre-run and post-run CatalogXML_data bytes are decoded with the system
                // default encoding and shown side by side, old text against new.
                String OldText = Encoding.Default.GetString(envRunModel.PreRunModel.CatalogXML_data);
                String NewText = Encoding.Default.GetString(envRunModel.PostRunModel.CatalogXML_data);
                control.OldText = OldText;
                control.NewText = NewText;
                control.Background = new SolidColorBrush(Colors.LightGray);
                window.Content = control;
                window.Height = 520;
                window.Width = 650;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;
                window.Header = "Json Differences";
                // Get the current opend window (MainWindow.xaml) and show it as Modal
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks until the user closes the diff window.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

        }
        #endregion



    }


}
