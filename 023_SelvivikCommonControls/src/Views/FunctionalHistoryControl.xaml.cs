/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for FunctionalHistoryControl.xaml
    /// </summary>
    public partial class FunctionalHistoryControl : UserControl
    {
        public FunctionalHistoryControl()
        {
            // Builds the XAML tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
