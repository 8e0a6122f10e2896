/*
 * Shows a list of Power BI filters in FiltersGrid, and SetDataBindings replaces the grid's items
 * source with the list it is given.
 */
using Selvivik.Entities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for FilterView.xaml
    /// </summary>
    public partial class FilterView : UserControl
    {
        public FilterView()
        {
            InitializeComponent();
        }
        public void SetDataBindings(List<PowerBIFilter> Result)
        {
            this.FiltersGrid.ItemsSource = Result;
        }
    }
}
