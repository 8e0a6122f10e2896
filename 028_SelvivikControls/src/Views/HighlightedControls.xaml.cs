using System.Windows.Controls;
namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for HighlightedControls.xaml
    /// </summary>
    public partial class HighlightedControls : UserControl
    {
        /// <summary>
        /// Only loads the XAML. No DataContext is set here, so WPF inherits it from the parent.
        /// </summary>
        public HighlightedControls()
        {
            InitializeComponent();
        }
    }
}
