using System.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Shows the prompts of a dashboard run (a PromptsViewerViewModel as DataContext): the prompt
    /// list and the details and data of the selected prompt.
    /// </summary>
    public partial class PromptsViewer : UserControl
    {
        public PromptsViewer()
        {
            InitializeComponent();
        }
    }
}
