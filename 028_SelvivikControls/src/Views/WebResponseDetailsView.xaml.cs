/*
 * Code-behind for a XAML user control; its constructor only loads the markup and adds no
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for WebResponseDetailsView.xaml
    /// </summary>
    public partial class WebResponseDetailsView : UserControl
    {
        public WebResponseDetailsView()
        {
            InitializeComponent();
        }
    }
}
