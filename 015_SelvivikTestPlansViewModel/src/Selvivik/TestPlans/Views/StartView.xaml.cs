using System.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// The report plan's properties: its name, connection and user, default format and groups.
    /// </summary>
    public partial class StartView : UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }
    }
}
