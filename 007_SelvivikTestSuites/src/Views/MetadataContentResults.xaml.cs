using System.Windows.Controls;

namespace Selvivik.TestSuites.Views
{
    /// <summary>
    /// Interaction logic for MetadataContentResults.xaml
    /// </summary>
    public partial class MetadataContentResults : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MetadataContentResults()
        {
            // Both grids bind to the inherited DataContext and generate their columns from the
            // item properties.
            InitializeComponent();
        }
    }
}
