/*
 * A user control whose code only builds its XAML-defined content; it has no state or behaviour of
 * its own.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for EmptyRunHistoryControl.xaml
    /// </summary>
    public partial class EmptyRunHistoryControl : UserControl
    {
        public EmptyRunHistoryControl()
        {
            InitializeComponent();
        }
    }
}
