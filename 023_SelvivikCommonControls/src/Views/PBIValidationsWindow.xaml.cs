/*
 * Displays validation results in a dialog owned by the main window, using one of two grids. Each
 * constructor fills one grid from the collection it receives and hides the other, so only one list
 * is shown at a time.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using Selvivik.Entities;


namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PBIValidationsWindow.xaml
    /// </summary>
    public partial class PBIValidationsWindow : RadWindow
    {
        ObservableCollection<PageValidation> _model;
        ObservableCollection<PageValidation> Page_List;
        ObservableCollection<VisualValidation> Visual_List;
        

        public PBIValidationsWindow()
        {
            InitializeComponent();
        }

        public PBIValidationsWindow(ObservableCollection<PageValidation> PageListGrid)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            PageValGrid.ItemsSource = PageListGrid;
            PageValGrid.Visibility = Visibility.Visible;
            // Hidden rather than Collapsed keeps the unused grid's layout space reserved.
            VisualGrid.Visibility = Visibility.Hidden;
            // Only the page constructor makes the window its own DataContext, so bindings in the
            // markup resolve against this window in that mode alone.
            this.DataContext = this;

        }

        public PBIValidationsWindow(ObservableCollection<VisualValidation> Visual_List)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            VisualGrid.ItemsSource = Visual_List;
            VisualGrid.Visibility = Visibility.Visible;
            PageValGrid.Visibility = Visibility.Hidden;
        }

    }
}
