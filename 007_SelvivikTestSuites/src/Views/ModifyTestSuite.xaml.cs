/*
 * Code-behind for a user control whose only logic is loading its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestSuites.Views
{
    public partial class ModifyTestSuite : UserControl
    {
        public ModifyTestSuite()
        {
            InitializeComponent();
        }
    }
}
