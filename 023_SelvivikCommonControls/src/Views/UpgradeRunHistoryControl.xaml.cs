/*
 * Loads its XAML content and adds no logic of its own.
 */
using System.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    public partial class UpgradeRunHistoryControl : UserControl
    {

        public UpgradeRunHistoryControl()
        {
            InitializeComponent();
            
        }
        
    }
}
