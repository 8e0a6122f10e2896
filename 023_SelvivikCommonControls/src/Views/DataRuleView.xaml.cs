/*
 * A WPF user control that shows one of two panels, the rules list (Grid_Rules_List) or the main
 * grid (MainGrid), and passes user actions to a Rules_validation_ViewModel kept in DataContext. On
 * load the main grid is shown. The switch, radio button and list box handlers then flip the two
 * panels, either by checked state or by whether the sender's Tag contains "List" or "Grid".
 * Handlers that reach the model read it through DataSource, so the model must be set, by
 * InitializeViewSource or a caller, before the user interacts.
 */
using System;
using System.Web;
using System.Linq;
using System.Windows;
using System.Collections.Generic;


using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.ViewModel;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows;


using Telerik.Windows.Data;
using System.Windows.Controls.Primitives;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;
using System.Linq.Expressions;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Views
{
    public partial class DataRuleView : UserControl, IView
    {
        public DataRuleView()
        {
            // InitializeComponent creates the named XAML elements, such as Grid_Rules_List and
            // MainGrid, that every handler below changes.
            InitializeComponent();

            // The first panel choice waits for Loaded, when the element tree is ready.
            this.Loaded += DataRuleView_Loaded;
        }

        private void DataRuleView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The default state puts the main grid on screen and hides the rules list; an
                // exception here is logged rather than thrown.
                Grid_Rules_List.Visibility = System.Windows.Visibility.Collapsed;
                MainGrid.Visibility = System.Windows.Visibility.Visible;


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }            
        }

        #region Public methods
        /// <summary>
        /// Gets or sets the current datasource model for the current screen.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                // Returns null when DataContext is empty or holds an object that is not an
                // IViewModel, so callers can test for a model.
                if (this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                else
                    return null;
            }
            set
            {
                // Setting null clears DataContext and with it every binding source of the view.
                this.DataContext = (Object)value;
            }
        }

        /// <summary>
        /// Creates a new view model and sets it as the datasource.
        /// </summary>
        public void InitializeViewSource()
        {
            // Each call builds a new model, replacing whatever DataContext held before.
            Rules_validation_ViewModel source = new Rules_validation_ViewModel();
            DataSource = source;
        }


        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // The step is stored only when the current source is a Rules_validation_ViewModel;
            // with any other source the call does nothing.
            if (DataSource != null && DataSource is Rules_validation_ViewModel)
            {
                Rules_validation_ViewModel model = (Rules_validation_ViewModel)DataSource;
                model.CurrentStep = currentStep;
            }
        }

        #endregion

        private void grd_src_columns_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var hyper = sender as Hyperlink;
            // Convert.ToString turns a null Tag into an empty string, so a link with no tag shows
            // the fallback text.
            string message = Convert.ToString(hyper.Tag);
            if (string.IsNullOrEmpty(message))
            {
                MessageBox.Show("Query Not Generated");
            }
            else
            {
                MessageBox.Show(message);
            }
        }

        private void grd_src_columns_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            GridViewRow row = e.Row as GridViewRow;
            if (row != null)
            {
                // Passing true makes the row handler run on left-button release even after the
                // grid has marked that event handled.
                row.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(GridViewRow_MouseLeftButtonDown), true);

            }
        }

        private void GridViewRow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Rules_validation_ViewModel model = (Rules_validation_ViewModel)DataSource;
            // The row's bound data item is passed to the model, not the row control.
            model.ColClickCommandAction(((GridViewRow)sender).Item);
        }

        private void chkHeaderMappings_Checked(object sender, RoutedEventArgs e)
        {
            Rules_validation_ViewModel model = (Rules_validation_ViewModel)DataSource;
            // The header checkbox selects every rule when checked and clears every rule when
            // unchecked.
            model.SelectAllRules(true);
        }

        private void chkHeaderMappings_Unchecked(object sender, RoutedEventArgs e)
        {
            Rules_validation_ViewModel model = (Rules_validation_ViewModel)DataSource;
            model.SelectAllRules(false);
        }

        private void grd_columns_data_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
        }
        private void searchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Rules_validation_ViewModel view = this.DataContext as Rules_validation_ViewModel;
            RadWatermarkTextBox tempText = (RadWatermarkTextBox)(sender);

            // The search runs on every text change with the text the box holds at that moment.
            view.Searchlabel(tempText.CurrentText);
        }

        private void rad_switch_Rules_Checked(object sender, RoutedEventArgs e)
        {
            // Switch on shows the rules list; switch off brings back the main grid, the same as
            // the load default.
            Grid_Rules_List.Visibility = System.Windows.Visibility.Visible;
            MainGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void rad_switch_Rules_Unchecked(object sender, RoutedEventArgs e)
        {
            Grid_Rules_List.Visibility = System.Windows.Visibility.Collapsed;
            MainGrid.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnDataRulesWizard_Click(object sender, RoutedEventArgs e)
        {
            
        }
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // List is tested before Grid, so a Tag holding both words, for example "GridList",
                // shows the main grid. A Tag with neither word leaves both panels as they are. Any
                // exception is swallowed.
                var radListBox = sender as RadListBox; var item = (RadListBoxItem)radListBox.SelectedItem;
                if (item != null && item.Tag != null)
                {
                    if (item.Tag.ToString().Contains("List"))
                    {
                        Grid_Rules_List.Visibility = System.Windows.Visibility.Collapsed;
                        MainGrid.Visibility = System.Windows.Visibility.Visible;

                       

                    }
                    else if(item.Tag.ToString().Contains("Grid"))
                    {
                        Grid_Rules_List.Visibility = System.Windows.Visibility.Visible;
                        MainGrid.Visibility = System.Windows.Visibility.Collapsed;

                       

                    }
                   
                    
                }
                else
                {
                    // With no selected item or no Tag, the rules list is shown.
                    Grid_Rules_List.Visibility = System.Windows.Visibility.Visible;
                    MainGrid.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception)
            {


            }
        }

        private void RadRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // This follows the list box rules, applied to the radio button's own Tag: "List"
                // first, then "Grid", and the rules list when there is no Tag.
                var radListBoxItem = sender as RadRadioButton;
                if (radListBoxItem != null && radListBoxItem.Tag != null)
                {
                    if (radListBoxItem.Tag.ToString().Contains("List"))
                    {
                        Grid_Rules_List.Visibility = System.Windows.Visibility.Collapsed;
                        MainGrid.Visibility = System.Windows.Visibility.Visible;

                       

                    }
                    else if (radListBoxItem.Tag.ToString().Contains("Grid"))
                    {
                        Grid_Rules_List.Visibility = System.Windows.Visibility.Visible;
                        MainGrid.Visibility = System.Windows.Visibility.Collapsed;

                      

                    }
                   
                }
                else
                {
                   
                    // Only the rules list is checked for null here; MainGrid is collapsed either
                    // way, and any exception from it is caught below.
                    if(Grid_Rules_List !=null)
                    Grid_Rules_List.Visibility = System.Windows.Visibility.Visible;

                    MainGrid.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception)
            {


            }
        }
        
    }
}
